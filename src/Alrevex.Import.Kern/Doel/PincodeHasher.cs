/*
 * Hashes a four-digit map pincode with PBKDF2-SHA256 over a map-bound input and a fresh random
 * salt, then packs tag, iteration count, salt and hash into one dollar-separated string.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Alrevex.Import.Doel;

/// <summary>
/// Berekent een pincode-hash, in het formaat dat <see cref="PincodeVerificatie"/>
/// controleert.
/// </summary>
public static class PincodeHasher
{
    /// <summary>
    /// The count is written into each result, so changing it affects only newly made hashes.
    /// </summary>
    public const int Iteraties = 600_000;
    public const int SaltLengte = 16;
    public const int HashLengte = 32;
    public const string FormaatTag = "pbkdf2";

    /// Lengte van een pincode: vier cijfers.
    public const int PincodeLengte = 4;

    /// Invoerbytes: <c>Alrevex:map{mapId}:{pincode}</c>.
    public static string HashInvoer(int mapId, string pincode) =>
        $"Alrevex:map{mapId}:{pincode}";

    /// <summary>
    /// Null, another length or any character outside 0-9 fails: "0123" passes, "12a4" does not.
    /// </summary>
    public static bool IsGeldigePincode(string pincode) =>
        pincode is { Length: PincodeLengte }
        && pincode.All(char.IsAsciiDigit);

    /// Levert <c>pbkdf2$&lt;iteraties&gt;$&lt;salt-b64&gt;$&lt;hash-b64&gt;</c>.
    public static string Hasheer(int mapId, string pincode)
    {
        if (!IsGeldigePincode(pincode))
            throw new ArgumentException(
                $"Een pincode bestaat uit " +
                $"{PincodeLengte} cijfers.",
                nameof(pincode));

        // A new salt per call makes two hashes of the same pincode differ.
        byte[] salt = RandomNumberGenerator.GetBytes(SaltLengte);

        // Including the map id means equal pincodes on different maps give unrelated hashes.
        var hash = Rfc2898DeriveBytes.Pbkdf2(
            Encoding.UTF8.GetBytes(HashInvoer(mapId, pincode)),
            salt, Iteraties, HashAlgorithmName.SHA256, HashLengte);

        return $"{FormaatTag}${Iteraties}" +
               $"${Convert.ToBase64String(salt)}" +
               $"${Convert.ToBase64String(hash)}";
    }
}
