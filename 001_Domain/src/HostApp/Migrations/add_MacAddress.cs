/*
 * Adds an optional macaddress text column to the indoormachine table on Up and drops it on Down,
 * so the two methods must stay exact mirrors.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class add_MacAddress : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get NULL and need no default value.
            migrationBuilder.AddColumn<string>(
                name: "macaddress",
                table: "indoormachine",
                type: "TEXT",
                maxLength: 50,
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every value stored in this column.
            migrationBuilder.DropColumn(
                name: "macaddress",
                table: "indoormachine");
        }
    }
}
