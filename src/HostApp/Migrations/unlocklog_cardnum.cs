/*
 * Adds a nullable cardno text column, capped at 50 characters, to the _unlocklog table, and drops
 * it again on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class unlocklog_cardnum : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing unlock log rows simply hold no card number.
            migrationBuilder.AddColumn<string>(
                name: "cardno",
                table: "_unlocklog",
                maxLength: 50,
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any card numbers stored in the column are lost.
            migrationBuilder.DropColumn(
                name: "cardno",
                table: "_unlocklog");
        }
    }
}
