/*
 * The application's service container over TinyIoC. Initialize registers the services; BuildUp
 * fills the [Inject] fields (public or not, declared on the object's class or its bases) of an
 * existing object. Only registered services are handed out: a field whose service is not
 * registered keeps its value.
 */
using System;
using System.Reflection;
using TinyIoC;

namespace Lorsavo.LorveVio.Core.IoC
{
    /// <summary>
    /// Holds one TinyIoC container behind a process-wide instance; every resolve passes
    /// FailUnregisteredAndNameNotFound, so a type that was never registered fails instead of being
    /// built by TinyIoC.
    /// </summary>
    public class IoCContainer
    {
        static IoCContainer instance;

        readonly TinyIoCContainer container;

        IoCContainer(TinyIoCContainer container)
        {
            this.container = container;
        }

        public static IoCContainer Instance
        {
            // Creates an empty container on first access; a later Initialize replaces the
            // instance, so references taken before then keep the empty container.
            get { return instance ?? (instance = new IoCContainer(new TinyIoCContainer())); }
        }

        public static bool IsInitialized { get; private set; }

        public static void Initialize(Action<TinyIoCContainer> configure)
        {
            var newContainer = new TinyIoCContainer();
            // configure runs before the swap, so if it throws, the previous instance and
            // IsInitialized stay unchanged.
            configure(newContainer);
            instance = new IoCContainer(newContainer);
            IsInitialized = true;
        }

        public void BuildUp(object target)
        {
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

            // Walks from the runtime type up to object; DeclaredOnly lists each level's own fields
            // only, so private base fields are reached and no field is visited twice.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(Flags))
                {
                    var inject = (InjectAttribute)Attribute.GetCustomAttribute(field, typeof(InjectAttribute));
                    object value;
                    // A field whose service cannot be resolved is left untouched rather than set
                    // to null.
                    if (inject != null && TryResolve(field.FieldType, inject.Name, out value))
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        public T Resolve<T>() where T : class
        {
            return container.Resolve<T>(ResolveOptions.FailUnregisteredAndNameNotFound);
        }

        public bool CanResolve<T>() where T : class
        {
            return container.CanResolve<T>(ResolveOptions.FailUnregisteredAndNameNotFound);
        }

        public bool TryResolve<T>(out T value) where T : class
        {
            return container.TryResolve(ResolveOptions.FailUnregisteredAndNameNotFound, out value);
        }

        bool TryResolve(Type type, string name, out object value)
        {
            var options = ResolveOptions.FailUnregisteredAndNameNotFound;
            value = null;
            // Checking first lets a missing service return false instead of Resolve throwing; a
            // null name selects the unnamed registration.
            if (name == null ? !container.CanResolve(type, options) : !container.CanResolve(type, name, options))
            {
                return false;
            }

            value = name == null ? container.Resolve(type, options) : container.Resolve(type, name, options);
            return true;
        }
    }
}
