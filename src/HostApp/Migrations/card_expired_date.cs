/*
 * Entity Framework Core migration that adds a nullable date-time column to the card table, and
 * removes it when rolled back.
 */
using System;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class card_expired_date : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing card rows take null and need no default value.
            migrationBuilder.AddColumn<DateTime>(
                name: "expireddate",
                table: "card",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any values stored in this column are lost on rollback.
            migrationBuilder.DropColumn(
                name: "expireddate",
                table: "card");
        }
    }
}
