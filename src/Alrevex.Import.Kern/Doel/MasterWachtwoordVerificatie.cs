using System;
using System.Security.Cryptography;
using System.Text;

namespace Alrevex.Import.Doel;

/// <summary>
/// Verifieert een master-wachtwoord tegen zijn PBKDF2-hash,
/// rechtstreeks tegen de rij in <c>BeveiligingInstellingen</c>:
/// de import ontgrendelt niet per map maar met
/// één enkele controle.
/// </summary>
public static class MasterWachtwoordVerificatie
{
    /// <summary>
    /// Byte length of the stored and derived PBKDF2-SHA256 hash. A decoded hash of any other length
    /// is rejected before any derivation runs.
    /// </summary>
    private const int HashGrootte = 32;

    public static bool Verifieer(
        string wachtwoord, string opgeslagenHash,
        string opgeslagenSalt, int iteraties)
    {
        // Missing or malformed input returns false instead of throwing, so the caller counts it as
        // a failed attempt.
        if (string.IsNullOrEmpty(wachtwoord)) return false;
        if (string.IsNullOrEmpty(opgeslagenHash)
            || string.IsNullOrEmpty(opgeslagenSalt)) return false;

        byte[] salt, opgeslagen;
        try
        {
            salt = Convert.FromBase64String(opgeslagenSalt);
            opgeslagen = Convert.FromBase64String(opgeslagenHash);
        }
        catch (FormatException)
        {
            return false;
        }

        if (opgeslagen.Length != HashGrootte) return false;

        // Geen lege of oeverloze salt en een begrensde
        // cost-factor.
        if (salt.Length > 256 || salt.Length == 0) return false;
        // The iteration count comes from the database row, so it is bounded here to limit how long
        // one check can take.
        if (iteraties < 1000 || iteraties > 10_000_000) return false;

        var berekend = Rfc2898DeriveBytes.Pbkdf2(
            Encoding.UTF8.GetBytes(wachtwoord), salt,
            iteraties, HashAlgorithmName.SHA256, HashGrootte);

        // Constant-time comparison. Both arrays are 32 bytes at this point.
        return CryptographicOperations.FixedTimeEquals(opgeslagen,
                                                          berekend);
    }
}
