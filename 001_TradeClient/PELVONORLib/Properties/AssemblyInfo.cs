using System.Windows.Markup;

[assembly: XmlnsDefinition("http://PELVONOR/controls", "DRAROVEX.CustomControl")]
