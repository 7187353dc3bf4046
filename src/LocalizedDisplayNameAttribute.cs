/*
 * Display name attribute whose stored name is passed through Localizer.Translate each time
 * DisplayName is read.
 */
using System;
using System.ComponentModel;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
internal sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
{
    public override string DisplayName => Localizer.Translate(base.DisplayName, null);
}
