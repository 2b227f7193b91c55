/*
 * Read model for a media content item joined with its display position's name, remarks and pixel
 * size. It includes the resource's URL and MD5 plus optional publish and expiry times.
 */
using Domain.Enums;
using System;

namespace Domain.Views
{
    public class MediaContentView
    {
        public string Id { get; set; }

        public string PositionId { get; set; }

        public string Name { get; set; }

        public string Remarks { get; set; }

        public string PositionName { get; set; }

        public string PositionRemarks { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public FitDegree FitDegree { get; set; }

        public MediaType MediaType { get; set; }

        public string ResourceUrl { get; set; }

        /// <summary>
        /// MD5 of the resource, kept next to its URL.
        /// </summary>
        public string ResourceMd5 { get; set; }

        /// <summary>
        /// Both timestamps default to the local construction time; PublishTime and ExpirationTime
        /// stay null until set.
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        public DateTime LastModifyTime { get; set; } = DateTime.Now;

        public DateTime? PublishTime { get; set; }

        public DateTime? ExpirationTime { get; set; }
    }
}
