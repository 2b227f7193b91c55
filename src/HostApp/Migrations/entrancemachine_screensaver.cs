/*
 * Adds the screen saver settings to the entrancemachine table: screensaverdelay, 30 unless set, and
 * usescreensaver, off unless set. Down removes both columns again.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class entrancemachine_screensaver : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing entrance machines take the model's default delay of 30.
            migrationBuilder.AddColumn<int>(
                name: "screensaverdelay",
                table: "entrancemachine",
                type: "INTEGER",
                nullable: false,
                defaultValue: 30);

            // Existing entrance machines keep the screen saver off.
            migrationBuilder.AddColumn<bool>(
                name: "usescreensaver",
                table: "entrancemachine",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any stored screen saver settings are lost with the columns.
            migrationBuilder.DropColumn(
                name: "screensaverdelay",
                table: "entrancemachine");

            migrationBuilder.DropColumn(
                name: "usescreensaver",
                table: "entrancemachine");
        }
    }
}
