/*
 * Checks a PIN against a stored reference. A reference starting with "pbkdf2$" is split into
 * iterations, salt and hash and recomputed with PBKDF2-SHA256. Any other reference must be 64 hex
 * characters and is compared with a plain SHA-256. Both paths hash the UTF-8 bytes of
 * PincodeHasher.HashInvoer(mapId, pincode) and compare in fixed time. A malformed reference
 * returns false instead of throwing.
 */
using System.Buffers;
using System.Security.Cryptography;
using System.Text;

namespace Alrevex.Import.Doel;

/// <summary>
/// Controleert een pincode tegen de in de database opgeslagen referentie.
/// </summary>
/// <remarks>
/// Er zijn twee referentieformaten. Het v2-formaat (<c>pbkdf2$iteraties$salt$hash</c>) draagt per record
/// een salt; het verouderde SHA-256-formaat blijft leesbaar. De invoer wordt in beide gevallen eerst
/// met <c>PincodeHasher.HashInvoer</c> voorbereid.
/// </remarks>
public static class PincodeVerificatie
{
    /// <summary>
    /// These characters are accepted in the legacy hex reference, in both upper and lower case.
    /// </summary>
    private static readonly SearchValues<char> HexChars = SearchValues.Create("0123456789abcdefABCDEF");

    public static bool Verifieer(int mapId, string pincode, string opgeslagenHash)
    {
        if (string.IsNullOrWhiteSpace(opgeslagenHash))
        {
            return false;
        }
        // The prefix check is ordinal and case-sensitive, so "PBKDF2$..." is sent to the legacy
        // path and fails unless it is 64 hex characters.
        return opgeslagenHash.StartsWith("pbkdf2$", StringComparison.Ordinal)
            ? VerifieerV2(mapId, pincode, opgeslagenHash)
            : VerifieerLegacy(mapId, pincode, opgeslagenHash);
    }

    private static bool VerifieerV2(int mapId, string pincode, string opgeslagenHash)
    {
        var delen = opgeslagenHash.Split('$');
        // For example, "pbkdf2$100000$salt$hash" splits into exactly four parts. The iteration
        // count must lie between 1000 and 10,000,000 inclusive.
        if (delen.Length != 4
            || !int.TryParse(delen[1], out var iteraties)
            || iteraties is < 1000 or > 10_000_000)
        {
            return false;
        }
        byte[] salt;
        byte[] hash;
        try
        {
            salt = Convert.FromBase64String(delen[2]);
            hash = Convert.FromBase64String(delen[3]);
        }
        catch (FormatException)
        {
            return false;
        }
        // The salt must be 1 to 256 bytes. The stored hash must be exactly HashLengte bytes, the
        // same length that PBKDF2 is asked to produce.
        if (salt.Length is < 1 or > 256 || hash.Length != PincodeHasher.HashLengte)
        {
            return false;
        }
        var berekend = Rfc2898DeriveBytes.Pbkdf2(
            Encoding.UTF8.GetBytes(PincodeHasher.HashInvoer(mapId, pincode)),
            salt,
            iteraties,
            HashAlgorithmName.SHA256,
            PincodeHasher.HashLengte);
        // FixedTimeEquals takes the same time no matter where the bytes differ.
        return CryptographicOperations.FixedTimeEquals(hash, berekend);
    }

    private static bool VerifieerLegacy(int mapId, string pincode, string opgeslagenHash)
    {
        // 64 hex characters decode to 32 bytes, the size of a SHA-256 digest, so both compared
        // buffers have equal length.
        if (opgeslagenHash == null || opgeslagenHash.Length != 64 || !IsHex(opgeslagenHash.AsSpan()))
        {
            return false;
        }
        var berekend = SHA256.HashData(Encoding.UTF8.GetBytes(PincodeHasher.HashInvoer(mapId, pincode)));
        // FromHexString accepts both cases, which matches the hex set checked above.
        var opgeslagen = Convert.FromHexString(opgeslagenHash);
        return CryptographicOperations.FixedTimeEquals(berekend, opgeslagen);
    }

    private static bool IsHex(ReadOnlySpan<char> s) => !s.ContainsAnyExcept(HexChars);
}
