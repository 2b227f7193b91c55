using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class init : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "_alarmlog");

            migrationBuilder.DropTable(
                name: "_indooralarmlog");

            migrationBuilder.DropTable(
                name: "_intercomlog");

            migrationBuilder.DropTable(
                name: "_unlocklog");

            migrationBuilder.DropTable(
                name: "announcementindoorpublish");

            migrationBuilder.DropTable(
                name: "announcementpublish");

            migrationBuilder.DropTable(
                name: "backuppackage");

            migrationBuilder.DropTable(
                name: "callingmachine");

            migrationBuilder.DropTable(
                name: "card");

            migrationBuilder.DropTable(
                name: "face");

            migrationBuilder.DropTable(
                name: "fingerprint");

            migrationBuilder.DropTable(
                name: "houseentrancemachine");

            migrationBuilder.DropTable(
                name: "houseroom");

            migrationBuilder.DropTable(
                name: "indoormachine");

            migrationBuilder.DropTable(
                name: "leavevideo");

            migrationBuilder.DropTable(
                name: "roomentrancemachine");

            migrationBuilder.DropTable(
                name: "t_sys_config");

            migrationBuilder.DropTable(
                name: "t_sys_userinfo");

            migrationBuilder.DropTable(
                name: "template");

            migrationBuilder.DropTable(
                name: "upgradepackage");

            migrationBuilder.DropTable(
                name: "announcement");

            migrationBuilder.DropTable(
                name: "house");

            migrationBuilder.DropTable(
                name: "entrancemachine");

            migrationBuilder.DropTable(
                name: "roomstruct");
        }
    }
}
