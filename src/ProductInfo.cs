using System;
using System.Reflection;

/// <summary>
/// Mutable holder of product details; the factory fills only the name and file version, so every
/// other field stays null until its setter is called.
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
		return this.context;
	}

	public void SetContext(object value)
	{
		context = value;
	}

	public LicenseManager GetSettings()
	{
		return this.settings;
	}

	public void SetSettings(LicenseManager value)
	{
		settings = value;
	}

	public string GetProductName()
	{
		return this.productName;
	}

	public void SetProductName(string value)
	{
		productName = value;
	}

	public string GetDescription()
	{
		return this.description;
	}

	public void SetDescription(string value)
	{
		description = value;
	}

	public AboutOptions GetOptions()
	{
		return this.options;
	}

	public void SetOptions(AboutOptions value)
	{
		options = value;
	}

	public Uri GetHomeUri()
	{
		return this.homeUri;
	}

	public void SetHomeUri(Uri value)
	{
		homeUri = value;
	}

	public Uri GetSupportUri()
	{
		return this.supportUri;
	}

	public void SetSupportUri(Uri value)
	{
		supportUri = value;
	}

	public Version GetFileVersion()
	{
		return this.fileVersion;
	}

	public void SetFileVersion(Version value)
	{
		fileVersion = value;
	}

	public static ProductInfo CreateForEntryAssembly()
	{
		// The result starts with every field at its default, so anything not read from attributes
		// below stays null.
		ProductInfo result = new ProductInfo();
		Assembly entryAssembly = Assembly.GetEntryAssembly();
		AssemblyProductAttribute productAttribute = CustomAttributeExtensions.GetCustomAttribute<AssemblyProductAttribute>(entryAssembly);
		string productName = ((productAttribute != null) ? productAttribute.Product : null);
		// With no product attribute, the name falls back to the value already in result, which on
		// this new instance is still null.
		if (productName == null)
		{
			productName = result.GetProductName();
		}
		result.SetProductName(productName);
		AssemblyFileVersionAttribute fileVersionAttribute = CustomAttributeExtensions.GetCustomAttribute<AssemblyFileVersionAttribute>(entryAssembly);
		if (fileVersionAttribute != null && !string.IsNullOrEmpty(fileVersionAttribute.Version))
		{
			result.SetFileVersion(new Version(fileVersionAttribute.Version));
		}
		return result;
	}
}
