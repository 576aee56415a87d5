/*
 * Settable record for one RSS item: title, description, link, a numeric item id, a channel id and
 * a publish date.
 */
using System;

namespace JalriTix.Web.RSS
{
    public class RssFeedItem
    {
        private string title;
        private string description;
        private string link;
        private int itemId;
        /// <summary>
        /// DateTime is a value type, so an unset PublishDate reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        private DateTime publishDate;
        private Int32 channelId;

        public string Title { get => this.title; set => this.title = value; }
        public string Description { get => this.description; set => this.description = value; }
        public string Link { get => this.link; set => this.link = value; }

        public Int32 ItemId { get => this.itemId; set => this.itemId = value; }

        public DateTime PublishDate { get => this.publishDate; set => this.publishDate = value; }

        public Int32 ChannelId { get => this.channelId; set => this.channelId = value; }


    }
}
