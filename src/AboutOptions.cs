/// <summary>
/// Edition shown by the About and License views and reported by a license source. None is the
/// default value, so an About call with default options shows the full view.
/// </summary>
internal enum AboutOptions
{
    None = 0,
    Demo = 1,
    Limited = 2,
    Oem = 3
}
