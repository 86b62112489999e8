/*
 * Registers managed loaders by resource type and hands them back as plain loaders. It also offers
 * unused-resource removal, an event for it, and usage logging.
 */
using System;

namespace Lorsavo.LorveVio.Core.Repository
{
    public interface IResourceManager
    {
        event EventHandler RemoveUnusedResourcesEvent;

        void RegisterResourceLoader<T>(IManagedResourceLoader<T> loader) where T : class;

        IResourceLoader<T> GetResourceLoader<T>() where T : class;

        void RemoveUnusedResources();

        void LogUsedResources();
    }
}
