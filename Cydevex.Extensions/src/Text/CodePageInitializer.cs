/*
 * Registers the code-page encoding provider once, from the static constructor. It also checks
 * whether Shift JIS can be resolved by name or by code page number, returning false instead of
 * throwing.
 */
using System.Text;

namespace Cydevex.Extensions.Text;

public static class CodePageInitializer
{
    static CodePageInitializer()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Initialized = true;
    }

    public static bool Initialized { get;  }
    
    /// <summary>
    /// Calling this runs the static constructor, which registers the provider.
    /// </summary>
    public static void Initialize(){}

    public static bool ShiftJisSupported()
    {
        try
        {
            Encoding.GetEncoding("shift-jis");
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static bool Cp932Supported()
    {
        try
        {
            Encoding.GetEncoding(932);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
