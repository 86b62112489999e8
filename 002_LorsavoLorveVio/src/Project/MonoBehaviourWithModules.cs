using System;
using System.Collections.Generic;
using System.Reflection;
using Module = Lorsavo.LorveVio.Core.Module;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Project
{
    /// <summary>
    /// A behaviour that needs modules of the scene: InjectDependencies fills its [Inject] fields from the
    /// container and its [InjectModule] fields with the registered modules of their types, waiting for
    /// modules not yet there, then calls ModulesInitialized once.
    /// </summary>
    public class MonoBehaviourWithModules : MonoBehaviour
    {
        [Inject]
        private MatchMaker moduleMatchMaker;

        private List<FieldInfo> missingModules;

        protected void InjectDependencies()
        {
            IoCContainer.Instance.BuildUp(this);

            missingModules = new List<FieldInfo>();
            for (Type type = GetType(); type != typeof(MonoBehaviourWithModules); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Attribute.IsDefined(field, typeof(InjectModuleAttribute)))
                    {
                        missingModules.Add(field);
                    }
                }
            }

            if (missingModules.Count == 0)
            {
                ModulesInitialized();
                return;
            }

            moduleMatchMaker.AddModuleChecker<Module>(HandleModuleAppeared);
        }

        protected virtual void ModulesInitialized()
        {
        }

        private void HandleModuleAppeared(object sender, MatchMakerArgs args)
        {
            if (missingModules.Count == 0)
            {
                return;
            }

            missingModules.RemoveAll(field =>
            {
                if (!field.FieldType.IsInstanceOfType(args.Object))
                {
                    return false;
                }

                field.SetValue(this, args.Object);
                return true;
            });

            if (missingModules.Count == 0)
            {
                moduleMatchMaker.UnSubscribeFromObjectAddedEvent<Module>(HandleModuleAppeared);
                ModulesInitialized();
            }
        }
    }
}
