// Stand-in for the studio localization kit's locale manager: the UI locale is the machine's culture.
using System.Globalization;

namespace VALROVIA.Glocalization
{
    public class LocaleManager
    {
        public CultureInfo CurrentLocaleUI => CultureInfo.CurrentUICulture;
    }
}
