/*
 * Read model for a media content item released to a display position, with its fit, media type,
 * resource URL and an optional expiry.
 */
using Domain.Enums;
using System;

namespace Domain.Views
{
    public class MediaContentReleaseView
    {
        public string Id { get; set; }

        public string McId { get; set; }

        public string Name { get; set; }

        public string PositionId { get; set; }

        public FitDegree FitDegree { get; set; }

        public MediaType MediaType { get; set; }

        public string ResourceUrl { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// Defaults to the local time when the instance is constructed, so a new object that never
        /// sets it still has a creation time.
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        public DateTime? ExpirationTime { get; set; }
    }
}
