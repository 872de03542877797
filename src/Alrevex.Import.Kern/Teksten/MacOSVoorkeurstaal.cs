/*
 * Reads the first entry of the macOS user's preferred-language list through CoreFoundation and
 * returns it as a string, or null on other platforms or when any step fails. LeesEerste checks the
 * platform first, so the native calls are reached only on macOS. The private method copies the
 * language array, checks that it is not empty, takes element 0 and converts it into a 64-byte
 * UTF-8 stack buffer. The copied array is released in the finally block on every path once it has
 * been obtained.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;

namespace Alrevex.Import.Teksten;

internal static partial class MacOSVoorkeurstaal
{
    private const string CoreFoundationPad = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
    /// <summary>
    /// CoreFoundation's UTF-8 encoding identifier, passed to CFStringGetCString.
    /// </summary>
    private const uint KCFStringEncodingUtf8 = 0x08000100;

    [LibraryImport(CoreFoundationPad)]
    [return: MarshalAs(UnmanagedType.U1)]
    [SupportedOSPlatform("macos")]
    private static unsafe partial bool CFStringGetCString(
        nint theString,
        byte* buffer,
        nint bufferSize,
        uint encoding);

    [DllImport(CoreFoundationPad, ExactSpelling = true)]
    [SupportedOSPlatform("macos")]
    private static extern nint CFLocaleCopyPreferredLanguages();

    [DllImport(CoreFoundationPad, ExactSpelling = true)]
    [SupportedOSPlatform("macos")]
    private static extern nint CFArrayGetCount(nint theArray);

    [DllImport(CoreFoundationPad, ExactSpelling = true)]
    [SupportedOSPlatform("macos")]
    private static extern nint CFArrayGetValueAtIndex(nint theArray, nint idx);

    [DllImport(CoreFoundationPad, ExactSpelling = true)]
    [SupportedOSPlatform("macos")]
    private static extern void CFRelease(nint cf);

    internal static string? LeesEerste()
    {
        if (!OperatingSystem.IsMacOS())
            return null;

        return LeesEersteVoorkeurstaal();
    }

    [SupportedOSPlatform("macos")]
    private static unsafe string? LeesEersteVoorkeurstaal()
    {
        var talenLijst = CFLocaleCopyPreferredLanguages();
        if (talenLijst == 0)
            return null;

        try
        {
            if (CFArrayGetCount(talenLijst) <= 0)
                return null;

            var eersteTaal = CFArrayGetValueAtIndex(talenLijst, 0);
            if (eersteTaal == 0)
                return null;

            // If the tag plus its zero terminator does not fit in 64 bytes, CFStringGetCString
            // returns false and the method yields null rather than a truncated tag.
            Span<byte> buffer = stackalloc byte[64];
            bool gelukt;
            fixed (byte* bufferPointer = buffer)
            {
                gelukt = CFStringGetCString(eersteTaal, bufferPointer, buffer.Length, KCFStringEncodingUtf8);
            }

            if (!gelukt)
                return null;

            // The text ends at the zero terminator: for "nl-NL", einde is 5, so only those five
            // bytes are decoded.
            var einde = buffer.IndexOf((byte)0);
            var lengte = einde >= 0 ? einde : buffer.Length;
            return Encoding.UTF8.GetString(buffer[..lengte]);
        }
        finally
        {
            // The array comes from a Copy function and must be released here; its elements are not
            // owned and are not released.
            CFRelease(talenLijst);
        }
    }
}
