/*
 * Returns the tail of the daily log file for the requested day, cut so that it starts at the first
 * occurrence of that day's date.
 */
using CloudModel;
using CloudModel.Datas;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Application.CloudMqtts.CloudMessageHandlers
{
    class LogsHandler : CloudMqttMessageHandler<DateTime, string>
    {
        public override bool CanHandle(CloudMqttContext context)
        {
            return context.Message.Action == MqttAction.Logs;
        }

        protected override async Task<string> HandleAsync(DateTime data)
        {
            var filePath = Path.Combine("logs", $"log{data.ToString("yyyyMMdd")}.txt");
            if (File.Exists(filePath) == false)
            {
                throw new ArgumentException($"{data.Date}无日志文件");
            }
            

            //日志文件可能正在被写入，读取操作可能失败，因此需要先复制
            var newFilePath = Path.ChangeExtension(filePath, ".log");
            // The copy overwrites any earlier .log copy and is deleted once it has been read.
            File.Copy(filePath, newFilePath, true);
            filePath = newFilePath;

            var length = 0;
            using var memoryOwner = System.Buffers.MemoryPool<char>.Shared.Rent(128 * 1024).Slice(0, 128 * 1024);

            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (var reader = new StreamReader(stream))
            {
                // Seeks to 131072 bytes before the end, or to the start for smaller files, so a
                // large file yields only its last part; the loop reads until the buffer is full or
                // the stream ends.
                stream.Seek(Math.Max(0, stream.Length - memoryOwner.Memory.Length), SeekOrigin.Begin);
                while (length < memoryOwner.Memory.Length && reader.Peek() >= 0)
                {
                    length += await reader.ReadAsync(memoryOwner.Memory.Slice(length));
                }
            }
            File.Delete(filePath);


            var chars = memoryOwner.Memory.Slice(0, length);
            // The first 10 characters of the round-trip "O" format are the yyyy-MM-dd date. When
            // that text is not in the tail, index falls back to 0 and the whole tail is returned.
            var index = chars.Span.IndexOf(data.ToString("O").AsSpan().Slice(0, 10));
            if (index < 0)
            {
                index = 0;
            }
            return chars.Slice(index).ToString();
        }
    }
}
