/*
 * Supplies the About window's product details as string properties. Each attribute-backed property
 * reads the matching attribute of the executing assembly by reflection. When that gives an empty
 * string or no attribute exists, it falls back to an XPath lookup in an XML document taken from a
 * window resource and cached on first use. The two hyperlink handlers start the clicked address as
 * a process and mark the navigation handled.
 */
namespace TelveBex.Windows
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Navigation;
	using System.Reflection;
	using System.IO;
	using System.Diagnostics;
	using System.Xml;
	using TelveBex.Tools;

	/// <summary>
	/// Provides generalized product information used for the application, as well
	/// as displaying current informaiton about the currently running version.
	/// </summary>
public partial class AboutBox : Window
{
	/// <summary>
	/// These names must equal the public property names of the matching attribute classes, because
	/// GetAssemblyAttributeValue looks them up by reflection; a name that matches nothing sends the
	/// lookup to the XML fallback.
	/// </summary>
	private const string PropertyNameTitle = "Title";
	private const string PropertyNameDescription = "Description";
	private const string PropertyNameProduct = "Product";
	private const string PropertyNameCopyright = "Copyright";
	private const string PropertyNameCompany = "Company";
	/// <summary>
	/// The paths are absolute, so the resource XML needs an ApplicationInfo root element with one
	/// child per field.
	/// </summary>
	private const string XPathRoot = "ApplicationInfo/";
	private const string XPathTitle = "ApplicationInfo/Title";
	private const string XPathVersion = "ApplicationInfo/Version";
	private const string XPathDescription = "ApplicationInfo/Description";
	private const string XPathProduct = "ApplicationInfo/Product";
	private const string XPathCopyright = "ApplicationInfo/Copyright";
	private const string XPathCompany = "ApplicationInfo/Company";
	private const string XPathLink = "ApplicationInfo/Link";
	private const string XPathLinkUri = "ApplicationInfo/Link/@Uri";

	/// <summary>
	/// Cache for ResourceXmlDocument; it stays null until a matching resource is found, so a failed
	/// lookup is retried on the next access.
	/// </summary>
	private System.Xml.XmlDocument ResourceXml;

	#region ' Constructors '

	/// <summary>
	/// Constructs and initializes a new instance of the <see cref="AboutBox"/> class.
	/// </summary>
	protected AboutBox()
	{
		// The main window is set as owner first; the public constructor then replaces it with the
		// given parent.
		unchecked {
			Owner = Application.Current.MainWindow;
		}
		InitializeComponent();

		Icon = IconManager.GetIcon();

		// These calls come after InitializeComponent because the named grids only exist once it
		// has run.
		VersionsMgr.ShowHideGroupCustomUI(titleGrid, titleDetailsGrid);
		VersionsMgr.ShowHideGroupCustomUI(linkGrid, logoGrid);
	}

	/// <summary>
	/// Constructs and initializes a new instance of the <see cref="AboutBox"/> class.
	/// </summary>
	/// <param name="parent">The parent window of this <see cref="AboutBox"/>.</param>
	public AboutBox(Window parent): this()
	{
		unchecked {
			Owner = parent;
		}
	}

	#endregion ' Constructors '

	#region ' Web link '

	private void RequestNavigateHandler(object sender, RequestNavigateEventArgs e)
	{
		// A missing or empty URI is ignored; otherwise the absolute form is started as a process
		// and Handled stops the hyperlink's own navigation.
		if (e.Uri != null && !String.IsNullOrEmpty(e.Uri.OriginalString)) unchecked {
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
		}
	}

	private void RequestNavigateHandler_Second(object sender, RequestNavigateEventArgs e)
	{
		if (e.Uri != null && !String.IsNullOrEmpty(e.Uri.OriginalString)) unchecked {
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
		}
	}

	#endregion ' Web link '

	#region ' About information '

	/// <summary>
	/// Gets the "<see cref="AssemblyTitleAttribute"/>".
	/// </summary>
	/// <value>The product title.</value>
	public string ProductTitle
	{
		get {
			string appTitle;
			unchecked {
				appTitle = GetAssemblyAttributeValue<AssemblyTitleAttribute>(PropertyNameTitle, XPathTitle);
				if (String.IsNullOrEmpty(appTitle))
				{
					appTitle = Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
				}
			}
			return appTitle;
		}
	}

	/// <summary>
	/// Gets the product version (including Major, Minor and Revision).
	/// </summary>
	/// <value>The product version.</value>
	public string Version
	{
		get {
			string appVersion = string.Empty;
			System.Version ver;
			unchecked {
				ver = Assembly.GetExecutingAssembly().GetName().Version;
			}
			if (ver != null) {
				appVersion = ver.ToString();
			} else {
				appVersion = GetLogicalResourceString(XPathVersion);
			}
			unchecked {
				return "版本号：" + appVersion;
			}
		}
	}

	/// <summary>
	/// Gets the "<see cref="AssemblyDescriptionAttribute"/>".
	/// </summary>
	/// <value>The product description.</value>
	public string Description
	{
		get {
			unchecked {
				return GetAssemblyAttributeValue<AssemblyDescriptionAttribute>(PropertyNameDescription, XPathDescription);
			}
		}
	}

	/// <summary>
	/// Gets the "<see cref="AssemblyProductAttribute"/>".
	/// </summary>
	/// <value>The product name.</value>
	public string Product
	{
		get {
			global::System.String retValue = GetAssemblyAttributeValue<AssemblyProductAttribute>(PropertyNameProduct, XPathProduct);
			return retValue;
		}
	}

	public string Copyright
	{
		get {
			unchecked {
				return GetAssemblyAttributeValue<AssemblyCopyrightAttribute>(PropertyNameCopyright, XPathCopyright);
			}
		}
	}

	public string Company
	{
		get {
			unchecked {
				return GetAssemblyAttributeValue<AssemblyCompanyAttribute>(PropertyNameCompany, XPathCompany);
			}
		}
	}

	public string LinkText
	{
		get {
			unchecked {
				// Link text and address come only from the XML resource; the address is the Uri
				// attribute of the Link element.
				return GetLogicalResourceString("ApplicationInfo/Link");
			}
		}
	}

	public string LinkUri
	{
		get {
			unchecked {
				return GetLogicalResourceString("ApplicationInfo/Link/@Uri");
			}
		}
	}

	#endregion ' About information '

	#region ' Internals '

	private string GetAssemblyAttributeValue<TAttributeType>(string propertyName, string xpathQuery)
	{
		string value = string.Empty;

		object[] attributes;
		unchecked {
			// Only the first attribute of the type is read, and its property is found by name,
			// e.g. "Title" on AssemblyTitleAttribute.
			attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(TAttributeType), false);
		}
		if (attributes.Length > 0)
		{
			TAttributeType attr = (TAttributeType)attributes[0];
			PropertyInfo attrProperty = attr.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
			if (attrProperty != null) {
				unchecked {
					value = attrProperty.GetValue(attributes[0], null) as global::System.String;
				}
			}
			// An empty attribute value is replaced by the XML text for the same field, as is a
			// missing attribute.
			if (value == string.Empty)
					value = GetLogicalResourceString(xpathQuery);
		} else {
			unchecked {
				value = GetLogicalResourceString(xpathQuery);
			}
		}
		return value;
	}

	protected virtual System.Xml.XmlDocument ResourceXmlDocument
	{
		get {
			if (ResourceXml == null) unchecked {
				// The key comes from VersionsMgr; FindResource throws when no resource has that
				// key, and a resource of any other type leaves the cache null.
				if (this.FindResource(VersionsMgr.GetAboutProviderForWeblink()) is System.Windows.Data.XmlDataProvider resourceProvider)
					ResourceXml = resourceProvider.Document;
			}
			return ResourceXml;
		}
	}

	protected virtual string GetLogicalResourceString(string xpathQuery)
	{
		global::System.String retValue = string.Empty;
		XmlDocument doc = ResourceXmlDocument;
		if (doc != null)
		{
			// An attribute node such as Link/@Uri yields its value, while an element yields all
			// its text; no document or no match gives an empty string.
			System.Xml.XmlNode aboutElement = doc.SelectSingleNode(xpathQuery);
			if (aboutElement != null)
			{
				System.Xml.XmlAttribute aboutAttribute = aboutElement as System.Xml.XmlAttribute;

				if (aboutAttribute != null) unchecked {
					retValue = aboutAttribute.Value;
				} else unchecked {
					retValue = aboutElement.InnerText;
				}
			}
		}
		return retValue;
	}
	
	/// <summary>
	/// Render mode is applied by GenericFunctions once the window has loaded.
	/// </summary>
	private void Window_Loaded(object sender, RoutedEventArgs e)
	{
		GenericFunctions.SetRenderMode(this);
	}
	#endregion ' Internals '
}
}
