/*
 * Adds an integer machinetype column to entrancemachine on upgrade and drops it on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class machineType : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows receive 0 because the column is non-nullable.
            migrationBuilder.AddColumn<int>(
                name: "machinetype",
                table: "entrancemachine",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards all stored machine type values.
            migrationBuilder.DropColumn(
                name: "machinetype",
                table: "entrancemachine");
        }
    }
}
