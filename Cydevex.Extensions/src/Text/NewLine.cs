/*
 * Newline choices: the system default, or explicit CR, LF or CRLF.
 */
namespace Cydevex.Extensions.Text;

public enum NewLine
{
    System,
    
    Cr,
    
    Lf,
    
    Crlf,
}
