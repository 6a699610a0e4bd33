/*
 * Carries a fixed module name for the log calls; because the constructor is protected, only
 * subclasses, each with its own literal name, create instances.
 */
namespace Welvitor.PdfCommon.Net.Api
{
    public class ModuleIdentification
    {
        private readonly string _identification;

        protected ModuleIdentification(string identification)
        {
            _identification = identification;
        }

        public string Identification
        {
            get { return _identification; }
        }
    }
}
