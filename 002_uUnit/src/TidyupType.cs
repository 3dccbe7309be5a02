/*
 * Tidy-up levels applied after a test; Default is the same value as ToPreTestState.
 */
namespace uUnit
{
    public enum TidyupType
    {
        NoTidyUp,
        ToPreTestState,
        ToPreFixtureState,

        Default = ToPreTestState
    };
}
