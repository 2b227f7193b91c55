using Core;

namespace Application
{
    /// <summary>
    /// 作用域内的应用服务基类，按自身类型注册为作用域服务
    /// </summary>
    public abstract class ScopedApplicationService : ApplicationService, IScopedDependency
    {
    }
}
