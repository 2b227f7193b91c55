/*
 * Adds an optional text column num, at most 50 characters, to indoormachine, and removes it again
 * when the migration is rolled back.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class addIndoorMachineNum : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing indoor machine rows stay valid without a value.
            migrationBuilder.AddColumn<string>(
                name: "num",
                table: "indoormachine",
                type: "TEXT",
                maxLength: 50,
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any stored num values are lost with the column.
            migrationBuilder.DropColumn(
                name: "num",
                table: "indoormachine");
        }
    }
}
