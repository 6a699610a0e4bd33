/*
 * Loads each add-in through the host for one program at one version and checks what it leaves
 * behind at start: a help page in the temp folder, and either ribbon callbacks that resolve or a
 * classic menu. It then stops the add-in and checks that the help page is gone, that no dialog
 * appeared and that the settings INI remains. Host.HasRibbon picks the branch, not the version
 * string.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using OfficeModel;
using Xunit;

namespace Welvitor.Tests
{
    /// <summary>
    /// Each Connect class as the host loads it, at a ribbon version and at a classic one.
    /// </summary>
    public class HostStartTests
    {
        /// <summary>
        /// These are ribbon XML attribute names whose values must name a method on the Connect
        /// object; other attributes are ignored.
        /// </summary>
        private static readonly string[] Callbacks = { "onLoad", "loadImage", "onAction", "getLabel", "getScreentip", "getSupertip", "getEnabled", "getVisible", "getPressed", "getImage", "getItemCount", "getItemLabel", "getItemID", "getSelectedItemID" };

        [Theory]
        [InlineData("word", "16"), InlineData("word", "11")]
        [InlineData("excel", "14"), InlineData("excel", "11")]
        [InlineData("powerpoint", "12"), InlineData("powerpoint", "11")]
        [InlineData("outlook", "16"), InlineData("outlook", "12"), InlineData("outlook", "11")]
        public void AddinStartsAndStopsWithoutErrorBox(string program, string version)
        {
            using (var office = new OfficeSession(program, version))
            {
                office.Start();
                string helpFile = Path.Combine(Path.GetTempPath(), "Welvitor", "WelvitorOfficeAddin.html");
                Assert.True(File.Exists(helpFile));
                var connect = office.Host.Connect;
                if (office.Host.HasRibbon)
                {
                    var ribbon = XDocument.Parse(office.Host.RibbonXml);
                    // GetMethod with no binding flags finds only public methods, so each callback
                    // must be public; the failure message names the control id and the attribute.
                    foreach (var callback in ribbon.Descendants().Attributes().Where(a => Callbacks.Contains(a.Name.LocalName)))
                        Assert.True(connect.GetType().GetMethod(callback.Value) != null, callback.Parent.Attribute("id") + " " + callback);
                    foreach (var control in ribbon.Descendants().Where(e => e.Attribute("getLabel") != null))
                        Assert.False(string.IsNullOrEmpty(office.Host.Label((string)control.Attribute("id"))), (string)control.Attribute("id"));
                }
                else
                {
                    // Outlook keeps its command bars on the active explorer, while the other
                    // programs expose a CommandBars property on their model object, which is read
                    // by reflection.
                    var bars = program == "outlook" ? office.Host.Outlook.ActiveExplorer.CommandBars : (CommandBars)office.Host.Model.GetType().GetProperty("CommandBars").GetValue(office.Host.Model);
                    Assert.Contains(bars.AllControls(), c => c.Path.StartsWith("Welvitor PDF/"));
                }

                office.Host.Stop();
                Assert.False(File.Exists(helpFile));
                Assert.Empty(office.Dialogs);
                // Single fails unless exactly one add-in INI matches the pattern, so the file the
                // session constructor wrote must still be the only one after the stop.
                Assert.Contains("[Settings]", File.ReadAllText(Directory.GetFiles(office.SettingsFolder, "Welvitor*Addin.ini").Single()));
            }
        }
    }
}
