/*
 * What the game hands in to keep and restore widget data. An IPropertiesOwner writes its settings
 * to a string-keyed dictionary and reads them back. An IResourceOwner swaps its sprite and texture
 * references for ids through an IResourceSaver, so the assets can be unloaded, and turns the ids
 * back into assets through an IResourceLoader.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public interface IPropertiesOwner
	{
		void SaveProperties(Dictionary<string, object> ht);

		/// <summary>
		/// Reads the keys SaveProperties wrote.
		/// </summary>
		void LoadProperties(Dictionary<string, object> ht);
	}

	public interface IResourceOwner
	{
		void ClearResource(IResourceSaver saver);

		void LoadResource(IResourceLoader loader);
	}

	public interface IResourceSaver
	{
		/// <summary>
		/// True when the owner should drop its asset references after taking their ids.
		/// </summary>
		bool IsDoClear { get; }

		string SpriteToId(Sprite sprite);

		/// <summary>
		/// flag is the owner's option for this texture, kept as the saver reads it.
		/// </summary>
		string TextureToId(Texture texture, bool flag);
	}

	public interface IResourceLoader
	{
		/// <summary>
		/// comp is the component the asset is for, so the loader can find where it belongs.
		/// </summary>
		Sprite SpriteFromId(Component comp, string id);

		Texture TextureFromId(Component comp, string id);
	}
}
