/*
 * Two disk roles: Werkbestand is 0 and Doeldatabase is 1.
 */
namespace Alrevex.Import.Plan;

public enum SchijfRol
{
    Werkbestand = 0,
    Doeldatabase = 1,
}
