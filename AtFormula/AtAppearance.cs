using FirstFloor.ModernUI.Presentation;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace AtFormula
{
    /// <summary>
    /// External style
    /// </summary>
    public class AtAppearance : AtFormulaBase
    {
        /// <summary>
        /// Default font size
        /// </summary>
        public const int DefaultFontSize = 7;

        /// <summary>
        /// Default row count
        /// </summary>
        public const int DefaultRowCount = 6;

        /// <summary>
        /// Border thickness
        /// </summary>
        public const int DefaultBorderThickness = 0;

        /// <summary>
        /// Button Border thickness
        /// </summary>
        public const double DefaultButtonBorderThickness = 0.5;

        /// <summary>
        /// Default scroll bar size.
        /// </summary>
        public const double DefaultScrollBarSize = 9;

        /// <summary>
        /// Default table header size.
        /// </summary>
        public const int DefaultTableHeaderFontSize = 9;

        /// <summary>
        /// Default number of thumbnails per view as the length of carousel changes
        /// </summary>
        public const int DefaultNumberOfThumbnailsPerView = 5;

        /// <summary>
        /// Default text color
        /// </summary>
        public const string DefaultTextColor = "rgb(64,64,64)";

        /// <summary>
        /// Default border color
        /// </summary>
        public const string DefaultBorderColor = "rgb(0,0,0)";

        /// <summary>
        /// Default background color
        /// </summary>
        public const string DefaultBackgroundColor = "rgb(255,255,255)";

        /// <summary>
        /// The background button color
        /// </summary>
        public const string DefaultButtonBackgroundColor = "rgb(192,192,192)";

        /// <summary>
        /// The background view carousel color
        /// </summary>
        public const string DefaultViewCarouselBackgroundColor = "rgb(222,222,226)";

        /// <summary>
        /// The background table color
        /// </summary>
        public const string DefaultTableBackgroundColor = "rgb(230,230,236)";

        /// <summary>
        /// The second table backgroud color
        /// </summary>
        public const string DefaultTableBackgroundColor2 = "rgb(224,224,230)";

        /// <summary>
        /// The background of table header color
        /// </summary>
        public const string DefaultTableHeaderBackgroundColor = "rgb(0,93,130)";

        /// <summary>
        /// The text of table header color
        /// </summary>
        public const string DefaultTableHeaderTextColor = "rgb(255,255,255)";

        /// <summary>
        /// Default highligt color of text label
        /// </summary>
        public const string DefaultHighlightColor = "rgb(58,161,201)";

        /// <summary>
        /// Identity
        /// In this version, it's a random generated string from GUID.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();

        /// <summary>
        /// Font size
        /// </summary>
        private double _fontSize;

        /// <summary>
        /// Border thickness of widget
        /// </summary>
        private double _borderThickness;

        /// <summary>
        /// Width of scroll bar.
        /// </summary>
        private double _scrollBarSize;

        /// <summary>
        /// Text color of widget content
        /// </summary>
        private string _textColor;

        /// <summary>
        /// Background color of widget
        /// </summary>
        private string _backgroundColor;

        /// <summary>
        /// Background second color of widget
        /// </summary>
        private string _backgroundColor2;

        /// <summary>
        /// Background color of 3D viewer
        /// </summary>
        private string _backgroundColorOf3D;

        /// <summary>
        /// The background opacity of 3D view
        /// </summary>
        private double? _backgroundAlphaOf3D;

        /// <summary>
        /// Border color of widget
        /// </summary>
        private string _borderColor;

        /// <summary>
        /// The Number of Rows that will be shown in the carousel table if it's Vertical or in Grid panel
        /// </summary>
        private int _rowCount;

        /// <summary>
        /// View Carousel Horizontal or Vertical
        /// </summary>
        private bool _verticalCarousel;

        /// <summary>
        /// Hide (check) or show (uncheck) 3D toolbar on the right
        /// </summary>
        private bool _display3dToolbar;

        /// <summary>
        /// The number of thumbnails displayed per view
        /// </summary>
        private int _numberOfThumbnailsPerView;

        /// <summary>
        /// Option according to width of AtUiTable
        /// </summary>
        private MultiLine _multiLine;

        /// <summary>
        /// The text alignment
        /// </summary>
        private TextAlignmentType _textAlignment;

        /// <summary>
        /// The text case setting
        /// </summary>
        private TextCaseType _textCase;

        /// <summary>
        /// The highlight color setting for text label widget
        /// </summary>
        private string _highlightColor;

        /// <summary>
        /// Parent layout
        /// </summary>
        internal AtLayout _layout;

        /// <summary>
        /// 3D Clipping plane on or off
        /// </summary>
        private bool _displayClippingPlane = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="layout"></param>
        public AtAppearance(AtLayout layout)
        {
            // A null layout leaves the object detached; the deserializer is expected to set the
            // parent link, and OnDispose would then fail on the null layout.
            if (layout != null)
            {
                this._layout = layout;
                // Registration happens in the constructor, so constructing an appearance with a
                // layout is enough to add it; creating one twice for the same layout adds two
                // entries.
                layout.Appearances.Add(this);
            }
        }

        /// <summary>
        /// To handle the old values been remove while <c>BackgroundColorOf3D</c> and <c>BackgroundAlphaOf3D</c>.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        // ReSharper disable once UnusedMember.Local
        private void OnDeserialized(StreamingContext context)
        {
            // Before version 1.3, BackgroundAlpha should be set default 1.
            if (AtFormula.Instance.IsOlderVersion("1.3") && this.BackgroundColorOf3D != null)
            {
                // Files saved before 1.3 had no alpha for the 3D background, so a file that sets a
                // 3D color is given full opacity; files without a 3D color keep alpha null.
                this.BackgroundAlphaOf3D = 1;
            }
        }

        /// <summary>
        /// Remove this object from the parent <c>AtLayout</c> object
        /// </summary>
        protected override void OnDispose()
        {
            // Removes only this instance from the parent list; the base call then disposes the
            // subscriptions, so the order keeps the parent list consistent even if disposal of
            // subscriptions raises.
            this._layout.Appearances.Remove(this);
            base.OnDispose();
        }

        /// <summary>
        /// Identity
        /// In this version, it's a random generated string from GUID.
        /// </summary>
        public string Id
        {
            get => this._id;
            // Set raises PropertyChanged only when the value differs, as the NotifyPropertyChanged
            // base does for every property here.
            set => this.Set(ref this._id, value);
        }

        /// <summary>
        /// Font size
        /// </summary>
        public double FontSize
        {
            get => this._fontSize;
            // Rounding to three decimals keeps saved values stable, e.g. 7.12345 is stored as
            // 7.123 so repeated edits do not grow the JSON or trigger spurious change
            // notifications.
            set => this.Set(ref this._fontSize, System.Math.Round(value, 3));
        }

        /// <summary>
        /// Border thickness of widget
        /// </summary>
        public double BorderThickness
        {
            get => this._borderThickness;
            // Rounded like FontSize, e.g. 0.5004 becomes 0.5.
            set => this.Set(ref this._borderThickness, System.Math.Round(value, 3));
        }

        /// <summary>
        /// Width of scroll bar.
        /// </summary>
        public double ScrollBarSize
        {
            get => this._scrollBarSize;
            // Rounded like FontSize, e.g. 9.0001 becomes 9.
            set => this.Set(ref this._scrollBarSize, System.Math.Round(value, 3));
        }

        /// <summary>
        /// Text color of widget content
        /// </summary>
        public string TextColor
        {
            get => this._textColor;
            set => this.Set(ref this._textColor, value);
        }

        /// <summary>
        /// Background color of widget
        /// </summary>
        public string BackgroundColor
        {
            get => this._backgroundColor;
            set => this.Set(ref this._backgroundColor, value);
        }

        /// <summary>
        /// Background second color of widget
        /// </summary>
        public string BackgroundColor2
        {
            get => this._backgroundColor2;
            set => this.Set(ref this._backgroundColor2, value);
        }

        /// <summary>
        /// Background color of 3D viewer
        /// </summary>
        public string BackgroundColorOf3D
        {
            get => this._backgroundColorOf3D;
            set => this.Set(ref this._backgroundColorOf3D, value);
        }

        /// <summary>
        /// The background opacity of 3D view
        /// </summary>
        public double? BackgroundAlphaOf3D
        {
            get => this._backgroundAlphaOf3D;
            // Null means no opacity was set; it is only filled in for older files that already
            // have a 3D color.
            set => this.Set(ref this._backgroundAlphaOf3D, value);
        }

        /// <summary>
        /// Border color of widget
        /// </summary>
        public string BorderColor
        {
            get => this._borderColor;
            set => this.Set(ref this._borderColor, value);
        }

        /// <summary>
        /// The Number of Rows that will be shown in the carousel table if it's Vertical or in Grid panel
        /// </summary>
        public int RowCount
        {
            get => this._rowCount;
            set => this.Set(ref this._rowCount, value);
        }

        /// <summary>
        /// View Carousel Horizontal or Vertical
        /// </summary>
        public bool VerticalCarousel
        {
            get => this._verticalCarousel;
            set => this.Set(ref this._verticalCarousel, value);
        }

        /// <summary>
        /// Hide (check) or show (uncheck) 3D toolbar on the right
        /// </summary>
        public bool Display3dToolbar
        {
            get => this._display3dToolbar;
            set => this.Set(ref this._display3dToolbar, value);
        }

        /// <summary>
        /// 3D Clipping plane on or off
        /// </summary>
        [DefaultValue(true)]
        public bool DisplayClippingPlane
        {
            // The field starts as true and DefaultValue(true) matches it, so with
            // DefaultValueHandling.Ignore a true value is omitted when saving and restored by the
            // initializer on load.
            get => this._displayClippingPlane;
            set => this.Set(ref this._displayClippingPlane, value);
        }

        /// <summary>
        /// The number of thumbnails displayed per view
        /// </summary>
        public int NumberOfThumbnailsPerView
        {
            get => this._numberOfThumbnailsPerView;
            set => this.Set(ref this._numberOfThumbnailsPerView, value);
        }

        /// <summary>
        /// Option according to width of AtUiTable
        /// </summary>
        public MultiLine MultiLine
        {
            get => this._multiLine;
            set => this.Set(ref this._multiLine, value);
        }

        /// <summary>
        /// The text alignment
        /// </summary>
        public TextAlignmentType TextAlignment
        {
            get => this._textAlignment;
            set => this.Set(ref this._textAlignment, value);
        }

        /// <summary>
        /// The text case setting
        /// </summary>
        public TextCaseType TextCase
        {
            get => this._textCase;
            set => this.Set(ref this._textCase, value);
        }

        /// <summary>
        /// The highlight color setting for text label widget
        /// </summary>
        public string HighlightColor
        {
            get => this._highlightColor;
            set => this.Set(ref this._highlightColor, value);
        }
    }
}
