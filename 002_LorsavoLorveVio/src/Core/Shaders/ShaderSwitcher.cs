using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using UnityEngine;
using Shader = UnityEngine.Shader;

namespace Lorsavo.LorveVio.Core.Shaders
{
	/// <summary>
	/// Common functionality for materials that can switch their shaders. This is used
	/// particularly for X-Ray materials, when we want to switch between a solid material
	/// and a semi-transparent (x-ray) version of the same material, but we also want to be
	/// able to switch to and from package shaders. 
	/// </summary>
	public class ShaderSwitcher : IShaderSwitcher
	{
		/// <summary>
		/// The switchable x-ray materials we found originally on our renderers.
		/// </summary>
		private List<Material> switchableMaterials;
		/// <summary>
		/// The standard x-ray materials we found originally on our renderers.
		/// </summary>
		private List<Material> standardMaterials;
		/// <summary>
		/// Maps all of the materials to their associated alternative shaders.
		/// </summary>
		private Dictionary<Material, Shader> switchShaders;
		/// <summary>
		/// Maps all of the materials to their original shaders.
		/// </summary>
		private Dictionary<Material, Shader> defaultShaders;

		/// <summary>
		/// Material keyword 
		/// </summary>
		private string shaderKeyword;
		/// <summary>
		/// This is how we actually load a shader named in the sharedMaterial of the renderer. It is
		/// a function because we want to have this class work in both tests and the app. The loader
		/// function has access to the proper context for loading a shader.
		/// </summary>
		private Func<Material, Shader> shaderLoader;

		protected virtual FaderMode FaderMode
		{
			get { return FaderMode.Off; }
		}

		public ShaderSwitcher ()
		{
			switchableMaterials = new List<Material> ();
			standardMaterials = new List<Material> ();
			switchShaders = new Dictionary<Material, Shader> ();
			defaultShaders = new Dictionary<Material, Shader> ();
		}

		public ShaderSwitcher (Func<Material, Shader> shaderLoader) : this ()
		{
			this.shaderLoader = shaderLoader;
		}

		public ShaderSwitcher (string shaderKeyword, Func<Material, Shader> shaderLoader) : this (shaderLoader)
		{
			this.shaderKeyword = shaderKeyword;
		}

		public IList<Material> SwitchableMaterials
		{
			get { return switchableMaterials; }
		}

		public virtual void Initialize (IList<Renderer> renderers, bool useSharedMaterial)
		{
			switchableMaterials.Clear ();
			standardMaterials.Clear ();
			switchShaders.Clear ();
			defaultShaders.Clear ();

			foreach (var renderer in renderers) {
				var materials = useSharedMaterial ? renderer.sharedMaterials : renderer.materials;
				foreach (var material in materials) {
					// an empty slot is skipped, a material shared by several renderers or slots taken once
					if (material == null || switchableMaterials.Contains (material)) {
						continue;
					}
					var isStandardShader = IsStandardShader(material);
					if (Initialize (material, isStandardShader)) {
						switchableMaterials.Add (material);
						if (isStandardShader) {
							standardMaterials.Add (material);
						}
					}
				}
			}
		}

		public virtual void EnableShader ()
		{
			SwitchShader (switchShaders);
			EnableKeyword (switchShaders, shaderKeyword, true);
			SetFaderMode (FaderMode);
		}

		public virtual void DisableShader ()
		{
			EnableKeyword (switchShaders, shaderKeyword, false);
			SwitchShader (defaultShaders);
			SetFaderMode (FaderMode.Off);
		}

		protected IList<Material> StandardMaterials
		{
			get { return standardMaterials; }
		}

		protected bool IsStandardShader(Material material)
		{
			return standardMaterials.Contains (material) 
				|| material.shader.name == "Standard" 
				|| material.shader.name == "Standard (Specular setup)";
		}
			
		protected virtual bool Initialize (Material material, bool isStandardShader)
		{
			if (isStandardShader) {
				return true;
			} 

			if (shaderLoader != null) {
				var shaderSubstitute = shaderLoader (material);
				if (shaderSubstitute == null) {
					return false;
				}
				switchShaders.Add (material, shaderSubstitute);
				defaultShaders.Add (material, material.shader);
				return true;
			}
			return false;
		}

		private void SwitchShader (Dictionary<Material, Shader> materialShaders)
		{
			foreach (var keyValuePair in materialShaders) {
				keyValuePair.Key.shader = keyValuePair.Value;
			}
		}

		private void EnableKeyword (Dictionary<Material, Shader> materialShaders, string keyword, bool isEnable)
		{
			if (string.IsNullOrEmpty (keyword)) {
				return;
			}

			if (isEnable) {
				foreach (var keyValuePair in materialShaders) {
					keyValuePair.Key.EnableKeyword(shaderKeyword);
				}
			} else {
				foreach (var keyValuePair in materialShaders) {
					keyValuePair.Key.DisableKeyword (shaderKeyword);
				}
			}
		}

		private void SetFaderMode (FaderMode mode)
		{
			foreach (var material in standardMaterials) {
				material.SetupMaterialWithFaderMode (mode);
			}
		}
	}
}
