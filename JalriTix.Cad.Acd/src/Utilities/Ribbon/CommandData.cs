/*
 * Plain data describing one ribbon button and where it is placed. The ribbon command handler looks
 * entries up by button id and sends ButtonCommand to the command line. A fresh instance shows both
 * text and image, uses vertical orientation, goes to a Panel, and has ButtonSize at the enum's
 * zero value.
 */
using System;

namespace JalriTix.Cad.Acd.Utilities.Ribbon
{
    using Autodesk.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Chooses whether a button goes straight into a panel or into a row; Panel, as the first
    /// value, is the default of a new CommandData.
    /// </summary>
    public enum AddTo
    {
        Panel,
        Row
    };

    public class CommandData
    {
        private RibbonItemSize _itmsize;
        public string ButtonName { get; set; }
        public string ButtonId { get; set; }
        /// <summary>
        /// The command handler sends this text followed by a newline, and the newline submits it at
        /// the command line.
        /// </summary>
        public string ButtonCommand { get; set; }

        public BitmapImage ButtonBmp { get; set; }
        /// <summary>
        /// Separate large image, kept alongside ButtonBmp so that either size can be shown.
        /// </summary>
        public BitmapImage ButtonBmpLarge { get; set; }

        public RibbonItemSize ButtonSize
        {
            get
            {
                return _itmsize;
            }
            set
            {
                _itmsize = value;
            }
        }
        private bool _showtext = true;
        public bool ShowText
        {
            get
            {
                return _showtext;
            }
            set
            {
                _showtext = value;
            }
        }
        private Orientation _orient = Orientation.Vertical;
        public Orientation Orientation
        {
            get
            {
                return _orient;
            }
            set
            {
                _orient = value;
            }
        }

        /// <summary>
        /// Backing field left at its default, so WhereToAdd starts as AddTo.Panel.
        /// </summary>
        private AddTo _add;
        public AddTo WhereToAdd
        {
            get
            {
                return _add;
            }
            set
            {
                _add = value;
            }
        }
        private bool _imageshow = true;
        public bool ShowImage
        {
            get
            {
                return _imageshow;
            }
            set
            {
                _imageshow = value;
            }
        }
        public string Description { get; set; }
        public Uri HelpSource { get; set; }
        public string HelpTopic { get; set; }
    }
}
