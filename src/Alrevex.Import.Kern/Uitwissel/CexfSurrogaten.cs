namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Vervangt losse halve surrogaatparen in de \u-escapes van json-strings door \uFFFD, zodat de json-lezer
/// de tekst accepteert. Volledige paren blijven staan.
/// </summary>
internal static class CexfSurrogaten
{
    /// <summary>
    /// Vervangt elk los half surrogaatpaar in een \u-escape binnen een json-string door \uFFFD.
    /// Het aantal vervangingen komt in <paramref name="aantal"/>; zonder vervangingen wordt de
    /// oorspronkelijke json ongewijzigd teruggegeven.
    /// </summary>
    public static byte[] VervangLosse(byte[] json, out int aantal)
    {
        aantal = 0;
        byte[]? kopie = null;
        var binnenTekst = false;
        for (int i = 0; i < json.Length; i++)
        {
            var teken = json[i];
            if (!binnenTekst) { if (teken == 0x22) binnenTekst = true; continue; }
            if (teken == 0x22) { binnenTekst = false; continue; } // een aanhalingsteken in de tekst komt als \" door
            if (teken != 0x5c) continue; // alleen een backslash begint een escape
            if (i + 1 >= json.Length) break;
            // Skipping the escaped byte stops an escaped backslash followed by u from being read
            // as a u-escape.
            if (json[i + 1] != (byte)'u') { i++; continue; } // een andere escape: het volgende teken overslaan
            if (!ProbeerCode(json, i, out var code)) { i++; continue; }
            var leidend = code is >= 0xd800 and <= 0xdbff;
            var laag = code is >= 0xdc00 and <= 0xdfff;
            if (!leidend && !laag) { i += 5; continue; } // een gewone \u-escape
            // Een volledig paar blijft staan.
            if (leidend && ProbeerCode(json, i + 6, out var volgend) && volgend is >= 0xdc00 and <= 0xdfff) { i += 11; continue; }
            // The copy is made only at the first replacement, so without replacements the caller
            // gets the input array itself. Scanning continues on the original.
            kopie ??= (byte[])json.Clone();
            // Het losse halve paar wordt \uFFFD.
            kopie[i + 2] = (byte)'F'; kopie[i + 3] = (byte)'F'; kopie[i + 4] = (byte)'F'; kopie[i + 5] = (byte)'D';
            aantal++;
            // Together with the loop's i++, this skips all six bytes of the escape.
            i += 5;
        }
        return kopie ?? json;
    }

    /// <summary>
    /// Leest de vier hexcijfers van een \u-escape die bij <paramref name="begin"/> begint.</summary>
    private static bool ProbeerCode(byte[] json, int begin, out int code)
    {
        code = 0;
        // All six bytes of the escape must lie inside the array; a cut-off escape gives false.
        if (begin + 5 >= json.Length || json[begin] != 0x5c || json[begin + 1] != (byte)'u') return false;
        for (int k = 2; k < 6; k++)
        {
            var cijfer = json[begin + k];
            var waarde = cijfer is >= (byte)'0' and <= (byte)'9' ? cijfer - (byte)'0'
                : cijfer is >= (byte)'a' and <= (byte)'f' ? cijfer - (byte)'a' + 10
                : cijfer is >= (byte)'A' and <= (byte)'F' ? cijfer - (byte)'A' + 10
                : -1;
            if (waarde < 0) return false;
            // The digits are read most significant first, so D83D gives 0xD83D.
            code = code * 16 + waarde;
        }
        return true;
    }
}
