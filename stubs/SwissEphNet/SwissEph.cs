// Stand-in for the SwissEphNet package, which no registry here serves: only the members that
// MomentBepaler calls. It hands on, through P/Invoke, to the Swiss Ephemeris C library
// (Debian package libswe2.0, libswe.so.2), which computes the same values.
using System.Runtime.InteropServices;
using System.Text;

namespace SwissEphNet;

public sealed class SwissEph
{
    public const int SE_SUN = 0;
    public const int SEFLG_MOSEPH = 4;
    public const int SEFLG_SPEED = 256;

    private const string Bibliotheek = "libswe.so.2";

    [DllImport(Bibliotheek, EntryPoint = "swe_calc_ut")]
    private static extern int SweCalcUt(double tjdUt, int ipl, int iflag, [Out] double[] xx, [Out] byte[] serr);

    [DllImport(Bibliotheek, EntryPoint = "swe_close")]
    private static extern void SweClose();

    public int swe_calc_ut(double tjd_ut, int ipl, int iflag, double[] xx, ref string? serr)
    {
        if (xx.Length < 6) throw new ArgumentException("xx needs 6 elements.", nameof(xx));
        var fout = new byte[256];
        var retour = SweCalcUt(tjd_ut, ipl, iflag, xx, fout);
        var lengte = Array.IndexOf(fout, (byte)0);
        var tekst = Encoding.ASCII.GetString(fout, 0, lengte < 0 ? fout.Length : lengte);
        serr = tekst.Length == 0 ? null : tekst;
        return retour;
    }

    public void swe_close() => SweClose();
}
