using System;

namespace Quanotra.Banking.Engine
{
    /// <summary>
    /// A processing unit hosted by the engine provider and fetched with IEngineProvider.Get.
    /// </summary>
    public interface IEngine : IDisposable
    {
    }
}
