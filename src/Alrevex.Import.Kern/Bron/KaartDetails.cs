using System;
using System.Collections.Generic;

namespace Alrevex.Import.Bron
{
    /// <summary>
    /// Aanvullende gegevens van een kaart: tijdzone, hoogte, vraag, directie,
    /// heersers-override, aantekeningen, radixlabel en dierenriem-instellingen.
    /// Leeg (alle velden <c>null</c> of standaard) op bronnen die deze gegevens niet kennen.
    /// </summary>
    public sealed record KaartDetails(
        string? TijdzoneId = null,
        double? Hoogte = null,
        string? Vraag = null,
        double DirectieWaarde = 0,
        string? DirectieMethode = null,
        string? HeersersOverrideJson = null,
        int? HeersersOverrideVersie = null,
        IReadOnlyList<BronNotitie>? Notities = null,
        string? RadixLabel = null,
        int ZodiacSysteem = 0,
        int Ayanamsa = 0,
        bool IsLmt = false)
    {
        /// <summary>Lege waarde; gedeeld singleton.</summary>
        public static KaartDetails Leeg { get; } = new(null, null, null, 0, null, null, null, null);

        /// <summary>Waar als er geen enkel gegeven is ingevuld.</summary>
        public bool IsLeeg =>
            TijdzoneId is null &&
            Hoogte is null &&
            Vraag is null &&
            DirectieWaarde == 0 &&
            string.IsNullOrEmpty(DirectieMethode) &&
            HeersersOverrideJson is null &&
            (Notities is null || Notities.Count == 0) &&
            RadixLabel is null &&
            ZodiacSysteem == 0 &&
            IsLmt == false;
    }
}
