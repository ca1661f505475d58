namespace Welsano.WpfCanvas
{
    /// <summary>
    /// 配置
    /// </summary>
    public class ConfigureViewModel
    {
    }
}
