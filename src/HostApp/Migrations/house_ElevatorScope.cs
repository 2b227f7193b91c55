/*
 * Schema step that adds a required integer elevatorscope column to the house table and removes it
 * on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class house_ElevatorScope : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows receive 0, which satisfies the non-null constraint.
            migrationBuilder.AddColumn<int>(
                name: "elevatorscope",
                table: "house",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "elevatorscope",
                table: "house");
        }
    }
}
