/*
 * Numbers four target-database error kinds, 0 to 3.
 */
namespace Alrevex.Import.Doel;

public enum DoelDatabaseFoutSoort
{
    NietGevonden = 0,
    OnbekendSchema = 1,
    TabelOntbreekt = 2,
    KolommenOntbreken = 3,
}
