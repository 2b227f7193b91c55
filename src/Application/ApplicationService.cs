namespace Application
{
    /// <summary>
    /// 应用服务基类
    /// </summary>
    public abstract class ApplicationService : Disposable
    {
    }
}
