using Application.DbBackups;
using Xunit;

namespace HostApp.Tests
{
    /// <summary>
    /// B9: the automatic backup removes the automatic backups older than the 7 kept days and spares the hand-made ones
    /// </summary>
    public class DbBackupTests
    {
        [Fact]
        public async Task B9_AutoBackupRemovesOldAutoBackupsAndSparesHandMadeOnes()
        {
            using var first = HostFixture.StartWith("");
            first.Stop();
            var backups = Path.Combine(first.Folder, "db", "backups");
            Directory.CreateDirectory(backups);
            string Backup(string name, int daysAgo)
            {
                var file = Path.Combine(backups, name);
                File.WriteAllText(file, "");
                File.SetCreationTime(file, DateTime.Now.AddDays(-daysAgo));
                return file;
            }
            var old = Backup("system_auto_backup_20200101.db", 8);
            var kept = Backup("system_auto_backup_20200102.db", 6);
            var handMade = Backup("before_upgrade.db", 30);

            // the host backs up with the service its daily backup uses, at start as at 01:00
            using var host = HostFixture.StartIn(first.Folder);
            Assert.True(await Api.EventuallyAsync(() => Task.FromResult(File.Exists(Path.Combine(backups, DbFileInfo.GetAutoBackupFileName())))));
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(kept) && File.Exists(handMade));
        }
    }
}
