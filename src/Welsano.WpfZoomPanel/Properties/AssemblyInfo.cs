using System.Windows;

//主题字典：通用字典Themes/Generic.xaml在本程序集中
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
