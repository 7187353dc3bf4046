using System;
using System.Reflection;

/// <summary>
/// Mutable holder for About details. Every field starts null and is set only through its setter or
/// the factory.
/// </summary>
internal sealed class ProductInfo
{
	private object context;
	private LicenseManager settings;
	private string productName;
	private string description;
	private AboutOptions options;
	private Uri homeUri;
	private Uri supportUri;
	private Version fileVersion;
	public object GetContext()
	{
		ProductInfo info = this;
		return info.context;
	}

	public void SetContext(object value)
	{
		context = value;
	}

	public LicenseManager GetSettings()
	{
		ProductInfo info = this;
		return info.settings;
	}

	public void SetSettings(LicenseManager value)
	{
		settings = value;
	}

	public string GetProductName()
	{
		ProductInfo info = this;
		return info.productName;
	}

	public void SetProductName(string value)
	{
		productName = value;
	}

	public string GetDescription()
	{
		ProductInfo info = this;
		return info.description;
	}

	public void SetDescription(string value)
	{
		description = value;
	}

	public AboutOptions GetOptions()
	{
		ProductInfo info = this;
		return info.options;
	}

	public void SetOptions(AboutOptions value)
	{
		options = value;
	}

	public Uri GetHomeUri()
	{
		ProductInfo info = this;
		return info.homeUri;
	}

	public void SetHomeUri(Uri value)
	{
		homeUri = value;
	}

	public Uri GetSupportUri()
	{
		ProductInfo info = this;
		return info.supportUri;
	}

	public void SetSupportUri(Uri value)
	{
		supportUri = value;
	}

	public Version GetFileVersion()
	{
		ProductInfo info = this;
		return info.fileVersion;
	}

	public void SetFileVersion(Version value)
	{
		fileVersion = value;
	}

	public static ProductInfo CreateForEntryAssembly()
	{
		ProductInfo result = new ProductInfo();
		// GetEntryAssembly returns null when the process was not started from a managed
		// executable. The attribute lookups below then throw.
		Assembly entryAssembly = Assembly.GetEntryAssembly();
		AssemblyProductAttribute customAttribute = CustomAttributeExtensions.GetCustomAttribute<AssemblyProductAttribute>(entryAssembly);
		string text = ((customAttribute != null) ? customAttribute.Product : null);
		// When no product attribute is declared, the current name is kept. On a fresh instance
		// that name is still null.
		if (text == null)
		{
			text = result.GetProductName();
		}
		result.SetProductName(text);
		AssemblyFileVersionAttribute customAttribute2 = CustomAttributeExtensions.GetCustomAttribute<AssemblyFileVersionAttribute>(entryAssembly);
		if (customAttribute2 != null && !string.IsNullOrEmpty(customAttribute2.Version))
		{
			result.SetFileVersion(new Version(customAttribute2.Version));
		}
		return result;
	}
}
