using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This manager allows you to put messages on the screen.
/// It is especially helpful when you need UI messaging in multiple places of your games.
/// 
/// Note that it uses the "Singleton Pattern"
/// Objects that use this pattern have the ability to be run globally...anywhere in the script.
/// 
/// When we wanted to instantiate the message on the UI,
/// we will just refer to the function in this script without the need to have a reference, and that's how singleton works.
/// 
/// This script(ScreenMessageManager) will display the message with the correct text and colors to the player.
/// 
/// For instructions on how to set up.
/// - Create a Text Mesh Pro - UGUI element in your scene
/// - Drag and drop this script to a gameOjbect in your scene
/// - Assign the defaultTextColor, defaultBGColor, deltaY.
/// - Drag and drop the UI Text element you created to the MsgPrefab variable.
/// 
/// Then, in your game events, where you need to display the message, just put below script where you need.
/// 
///         ScreenMessageManager.PutMessage("Enter message here...");                    -> This defaults textColor to your defaultTextColor and bgColor to your defaultBGColor you set in the manager script.
/// 		ScreenMessageManager.PutMessage("Enter message here...", Color.white);       -> This will default bgColor to your defaultBGColor you set in the manager script.
/// 		ScreenMessageManager.PutMessage("Enter message here...", Color.white, Color.green);     -> You set bgColor and textColor
/// </summary>
public class ScreenMessageManager : MonoBehaviour
{
	/// <summary>
	/// There should always be only one instance of this script.
	/// The scripts together with gameObject has to be created on current scene.
	/// </summary>
	static ScreenMessageManager msgManager;
	
	/// <summary>
	/// Returns the active manager in the scene.
	/// </summary>
	/// <value>The instance.</value>
	public static ScreenMessageManager instance
	{
		// Looks up the manager lazily on first use, so callers never need a reference, but the
		// lookup repeats on every access while no manager exists in the scene.
		get 
		{
			if (!msgManager)
			{
				// FindObjectOfType only returns active objects, so a manager on a disabled
				// GameObject is not found.
				msgManager = FindObjectOfType(typeof(ScreenMessageManager)) as ScreenMessageManager; 
				
				if (!msgManager) 
				{
					// When no manager is found this returns null, and the PutMessage overloads
					// will then throw on their first member access.
					Debug.LogError ("There needs to be one active ScreenMessageManager script on a GameObject in your scene.");
				} 
				else
				{
					// Init must run before any message is added, since the elements list is only
					// created here and not in a field initializer.
					msgManager.Init (); 
				}
			}
			
			return msgManager; 
		}
	}
	
	void Init ()
	{
		if (elements == null)
		{
			elements = new List<ScreenMessageElement>();
		}
	}
	
	/// <summary>
	/// We use this list to hold the messages going out on the screen.
	/// </summary>
	private List<ScreenMessageElement> elements;
	/// <summary>
	/// ScreenMessage Object
	/// </summary>
	public GameObject msgPrefab;
	/// <summary>
	/// Default Text Color
	/// </summary>
	public Color defaultTextColor;
	/// <summary>
	/// Default Background Color
	/// </summary>
	public Color defaultBGColor;
	/// <summary>
	/// Height of message popup
	/// </summary>
	public float deltaY;
	/// <summary>
	/// Parent GameObject.
	/// </summary>
	public Transform rootTransform;

	/// <summary>
	/// This function creates a new message element and adds it to the back of our elements list, while still using default values to define appearance.
	/// </summary>
	/// <param name="msg">The message that will be displayed.</param>
	public static void PutMessage(string msg)
	{
		PutMessage (msg, instance.defaultTextColor, instance.defaultBGColor);		
	}

	/// <summary>
	/// This function gets called when we already have a message in mind that we want to display and we also have a definition on how it shuold look.
	/// </summary>
	public static void PutMessage(string msg, Color textColor)
	{
		PutMessage (msg, textColor, instance.defaultBGColor);
	}

	/// <summary>
	/// This function gets called when we already have a message in mind that we want to display and we also have a definition on how it shuold look.
	/// This will first instantiate the message object under rootTransform.
	/// It will create a reference to ScreenMessageElement element component called 'msgElement', it gets ScreenMessageElement component from MsgPrefab.
	/// If reference is not equalls to nothing, which mean that it was found, set message, text color and background color.
	/// Add reference from earlier to the list of elements (this object list of elements). 
	/// Shift every element in the list by deltaY.
	/// </summary>
	public static void PutMessage(string msg, Color textColor, Color bgColor)
	{
		// Reads the instance once so the lookup and Init run a single time for this call.
		ScreenMessageManager instanceRef = instance; 
		//this will first instantiate the message object under rootTransform.
		ScreenMessageElement msgElement = Instantiate(instanceRef.msgPrefab, instanceRef.rootTransform).GetComponent<ScreenMessageElement>();
		
		//it will create a reference to ScreenMessageElement element component called 'msgElement', it gets ScreenMessageElement component from MsgPrefab
		if(msgElement != null)
		{
			//if refrence is not equalls to nothing, which mean that it was found, set message, text color and background color
			msgElement.SetMessageText(msg);
			msgElement.SetTextColor(textColor);
			msgElement.SetBGColor(bgColor);
			//add reference from earlier to the list of elements (this object list of elements) 
			instanceRef.elements.Add(msgElement);
			
			//shift every element in the list by deltaY
			for(int i = 0; i < instanceRef.elements.Count; i++)
			{
				// Every message, old and new, is raised by deltaY, so with deltaY 30 the third
				// message shown sits 90 units above where it was spawned and the oldest has moved
				// furthest.
				RectTransform recTran = instanceRef.elements[i].gameObject.GetComponent<RectTransform>();
				recTran.anchoredPosition = new Vector2(recTran.anchoredPosition.x, recTran.anchoredPosition.y + instanceRef.deltaY);
			}
		}
		else
		{
			// The instantiated object is not destroyed here and stays under rootTransform without
			// any text set.
			Debug.LogError ("There needs to be a ScreenMessageElement Script attached to Message Prefab of ScreenMessageManager.");
		}

	}

	/// <summary>
	/// This function gets called when a messageElement has finished its job and it removes itself from the element list maintained by this script. 
	/// </summary>
	/// <param name="element">Element.</param>
	public static void RemoveMsg(ScreenMessageElement element)
	{
		// Elements call this when they finish; removing one that is not in the list does nothing.
		instance.elements.Remove(element); 
	}
}
