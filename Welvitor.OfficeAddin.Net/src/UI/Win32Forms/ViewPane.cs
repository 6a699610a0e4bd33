/*
 * The "View" page of the advanced settings dialog: how a PDF reader first shows the created
 * document (panel, page layout, zoom, page to open, window position), bound both ways to the
 * SettingsCreatePDF passed in. Built from SettingsPane's builders; the pane sizes itself to its
 * content.
 */
namespace Welvitor.OfficeAddin.Net.UI.Win32Forms
{
    using System.Globalization;
    using System.Windows.Forms;
    using Welvitor.PdfCommon.Net.Enums.Creator;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;

    /// <summary>
    /// Initial view settings pane.
    /// </summary>
    public class ViewPane : UserControl
    {
        #region Value lists

        private static readonly OpenPageMode[] Displays = { OpenPageMode.None, OpenPageMode.Outline, OpenPageMode.Thumbnail,
                                                            OpenPageMode.FullScreen, OpenPageMode.OptionalContent, OpenPageMode.Attachments };
        private static readonly string[] DisplayTexts = { "Page only", "Bookmarks panel and page", "Pages panel and page",
                                                          "Full screen", "Layers panel and page", "Attachments panel and page" };

        private static readonly PageLayout[] Layouts = { PageLayout.Default, PageLayout.SinglePage, PageLayout.OneColumn, PageLayout.TwoColumnLeft,
                                                         PageLayout.TwoColumnRight, PageLayout.TwoPageLeft, PageLayout.TwoPageRight };
        private static readonly string[] LayoutTexts = { "Default", "Single page", "Single page continuous", "Two-up continuous (odd pages left)",
                                                         "Two-up continuous (odd pages right)", "Two-up (odd pages left)", "Two-up (odd pages right)" };

        private static readonly PageZoom[] Zooms = { PageZoom.Default, PageZoom.ActualSize, PageZoom.FitPage, PageZoom.FitWidth, PageZoom.FitHeight,
                                                     PageZoom.Zoom25, PageZoom.Zoom50, PageZoom.Zoom75, PageZoom.Zoom100, PageZoom.Zoom125, PageZoom.Zoom150,
                                                     PageZoom.Zoom200, PageZoom.Zoom400, PageZoom.Zoom800, PageZoom.Zoom1600, PageZoom.Zoom2400,
                                                     PageZoom.Zoom3200, PageZoom.Zoom6400 };
        private static readonly string[] ZoomTexts = { "Default", "Actual size", "Fit page", "Fit width", "Fit height", "25%", "50%", "75%", "100%",
                                                       "125%", "150%", "200%", "400%", "800%", "1600%", "2400%", "3200%", "6400%" };

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the pane on the settings object, which it edits in place. The page number is
        /// written whenever the text is a whole number; other text leaves the last valid number.
        /// </summary>
        public ViewPane(SettingsCreatePDF settings)
        {
            using (new StackTracer("ViewPane::ViewPane", settings))
            {
                GroupBox group = SettingsPane.CreateGroup(new GroupBox(), "Initial view");
                SettingsPane.AddComboBox(group, "Navigation tab", Displays, DisplayTexts, settings.DocumentDisplay, v => settings.DocumentDisplay = v);
                SettingsPane.AddComboBox(group, "Page layout", Layouts, LayoutTexts, settings.DocumentLayout, v => settings.DocumentLayout = v);
                SettingsPane.AddComboBox(group, "Magnification", Zooms, ZoomTexts, settings.DocumentZoom, v => settings.DocumentZoom = v);
                SettingsPane.AddTextBox(group, "Open to page", settings.OpenPageNumber.ToString(CultureInfo.InvariantCulture), v =>
                {
                    uint page;
                    if (uint.TryParse(v, NumberStyles.None, CultureInfo.InvariantCulture, out page))
                    {
                        settings.OpenPageNumber = page;
                    }
                });
                SettingsPane.AddCheckBox(group, "Center window on screen", settings.CenterWindowOnScreen, v => settings.CenterWindowOnScreen = v);
                SettingsPane.Stack(this, group, SettingsPane.Gap);
            }
        }

        #endregion
    }
}
