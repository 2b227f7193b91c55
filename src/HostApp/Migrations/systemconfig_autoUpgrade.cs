/*
 * Adds two non-null settings columns to t_sys_config and a nullable time column to upgradepackage,
 * and drops all three on rollback, so Up and Down must name the same tables and columns.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
#pragma warning disable 1591

namespace HostApp.Migrations
{
    public partial class systemconfig_autoUpgrade : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Non-null with a default, so existing config rows read back true (stored as INTEGER
            // 1) once Up runs.
            migrationBuilder.AddColumn<bool>(
                name: "autoupgrade",
                table: "t_sys_config",
                type: "INTEGER",
                nullable: false,
                defaultValue: true);

            // Existing rows receive 2.
            migrationBuilder.AddColumn<int>(
                name: "upgradepackageprotectdays",
                table: "t_sys_config",
                type: "INTEGER",
                nullable: false,
                defaultValue: 2);

            // Nullable TEXT, so packages stored before Up hold null here.
            migrationBuilder.AddColumn<DateTime>(
                name: "effecttime",
                table: "upgradepackage",
                type: "TEXT",
                nullable: true);
        }

        /// <summary>
        /// Values written to these columns since Up are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "autoupgrade",
                table: "t_sys_config");

            migrationBuilder.DropColumn(
                name: "upgradepackageprotectdays",
                table: "t_sys_config");

            migrationBuilder.DropColumn(
                name: "effecttime",
                table: "upgradepackage");
        }
    }
}
