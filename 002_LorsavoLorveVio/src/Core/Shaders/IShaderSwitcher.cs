using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Shaders
{
	/// <summary>
	/// Switches the materials of a set of renderers between their own shaders and alternative ones.
	/// </summary>
	public interface IShaderSwitcher
	{
		IList<Material> SwitchableMaterials { get; }

		void Initialize (IList<Renderer> renderers, bool useSharedMaterial);

		void EnableShader ();

		void DisableShader ();
	}
}
