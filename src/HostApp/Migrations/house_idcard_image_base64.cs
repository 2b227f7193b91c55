/*
 * Adds a nullable text column citizenshipimagebase64 to the house table in Up and drops it again
 * in Down.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class house_idcard_image_base64 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing house rows simply get NULL and need no default value.
            migrationBuilder.AddColumn<string>(name: "citizenshipimagebase64", table: "house", nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(name: "citizenshipimagebase64", table: "house");
        }
    }
}
