/*
 * Extension that shuts Word down without save prompts: it marks the Normal template as saved,
 * quits while discarding unsaved changes and releases the NetOffice wrappers; null is ignored.
 */
using NetOffice.WordApi;

namespace ExtensionMethods
{
    public static class ApplicationExt
    {
        public static void CloseApp(this Application App)
        {
            if (null != App)
            {
                Template t = App.NormalTemplate;
                if (null != t)
                {
                    t.Saved = true;
                    t.Dispose();
                }

                App.Quit(false);
                App.Dispose();
                App = null;
            }
        }
    }
}
