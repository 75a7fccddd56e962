/*
 * Abstract MonoBehaviour that a scene object derives from to pass its skin to App.InitEngine in
 * Start, then forward every Unity frame, GUI and application-lifecycle callback to the matching
 * App.Fire method.
 */
using UnityEngine;

//由3个文件组成，prefab的组件是Config,  场景中的组件是Main,  GameMain（不写任何功能直接继承EmptyMain）
abstract internal class EmptyMain : MonoBehaviour
{

	public GUISkin skin;
	
	/// <summary>
	/// Unity calls Start before the first Update, so InitEngine has set config and sdk before any
	/// forwarded frame reaches App.
	/// </summary>
	protected virtual void Start()
	{
		App.InitEngine(this, skin);
    }

    public void InitJit()
    {
        //IL2CPP下无法反射获取Type，所以声明了必用的组件
        System.Array.ConvertAll<int, string>((int[])null, (System.Converter<int, string>)null);
        System.Array.ConvertAll<long, string>((long[])null, (System.Converter<long, string>)null);
        System.Xml.XmlReader.Create(string.Empty);
    }

    protected virtual void Update()
	{
		App.FireUpdate();
	}

	protected virtual void FixedUpdate()
	{
		App.FireFixedUpdate();
	}

	protected virtual void LateUpdate()
	{
		App.FireLateUpdate();
	}

	/// <summary>
	/// When false, all App GUI drawing stops, including the loading screen, version label and
	/// OnGUIEvent2 overlays such as the retry prompt.
	/// </summary>
	public bool DrawGui = true;

	protected virtual void OnGUI()
	{
		if (DrawGui)
		{
			App.FireOnGUI();
		}
	}

	protected virtual void OnApplicationFocus(bool flag)
	{
		App.FireOnApplicationFocus(flag);
	}

	protected virtual void OnApplicationPause(bool flag)
	{
		App.FireOnApplicationPause(flag);
	}

	protected virtual void OnApplicationQuit()
	{
		App.FireOnApplicationQuit();
	}
}
