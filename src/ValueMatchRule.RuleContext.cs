internal sealed partial class ValueMatchRule
{
    private sealed partial class RuleContext
    {
        /// <summary>
        /// A listed value matches when the candidate manager's active source accepts it
        /// (LicenseManager.ValidateSource).
        /// </summary>
        public bool ayi(int value)
        {
            return this.Candidate.ValidateSource(value);
        }
    }
}
