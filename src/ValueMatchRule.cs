/*
 * License rule that returns Valid when its value list is empty or no value passes RuleContext.ayi
 * for the given manager, and Rejected as soon as any value does.
 */
using System.Linq;

internal sealed partial class ValueMatchRule : LicenseExceptionFactory
{

    private readonly int[] values;

    public ValueMatchRule(ExceptionFactory factory, params int[] values) : base(factory)
    {
        this.values = values;
    }

    public override ValidationOutcome GetStatus(LicenseManager manager)
    {
        RuleContext context = new RuleContext();
        context.Candidate = manager;
        if (values.Length == 0 || !values.Any(context.ayi))
            return ValidationOutcome.Valid;
        return ValidationOutcome.Rejected;
    }

    private sealed partial class RuleContext
    {
        public LicenseManager Candidate;
    }
}
