using UnityEngine;

namespace Lorsavo.LorveVio.Core.Settings
{
	/// <summary>
	/// Defines a settings context for this game object
	/// </summary>
	public class SettingsContext : MonoBehaviour
	{
		public enum ContextType 
		{
			/// <summary>
			/// use the game object name for the prefix
			/// </summary>
			GameObjectName, 
			/// <summary>
			/// use the defined string for the prefix 
			/// </summary>
			UserDefined 
		};

		/// <summary>
		/// The context type.
		/// </summary>
		public ContextType contextType;
		/// <summary>
		/// The name of the context.
		/// </summary>
		public string contextName;
	}
}
