/*
 * Singleton panel with static helpers that show a text description, open or remove numbered
 * tutorial objects, and open a chat board, all through the scene instance.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class DescPanel : Singleton<DescPanel> {

	// For convenience sake---------------------------------------
	public static DescPanel Instance{
		get{ return mInstance;}
		set{ mInstance = value;}
	}

	[Header("GO")]
	public GameObject Target;
	public Text Lbl;
	public GameObject[] Tutorials;

	[Header("BBS")]
	public GameObject BBSTarget;
	public ChatList Chat;

	/// <summary>
	/// Unlike CloseDesc, this assumes Instance exists.
	/// </summary>
	public static void OpenDesc( string body ){
		Instance.Lbl.text = body;
		Instance.Target.SetActive(true);

	}
	public static void CloseDesc( ){
		if( Instance == null ){
			return;
		}
		if( Instance.Target == null ){
			return;
		}
		Instance.Target.SetActive(false);
	}

	public static void OpenTutorial( int no ){
		// Tutorial numbers start at 1: no 1 is the first element. A number past the end returns
		// null and does nothing. Skip with zero or a negative count skips nothing, so 0 also
		// returns the first element.
		GameObject tutorial = Instance.Tutorials.Skip(no-1).FirstOrDefault();
		if( tutorial == null ){
			return;
		}

		tutorial.SetActive(true);
	}
	public static void CloseTutorial( int no ){
		GameObject tutorial = Instance.Tutorials.Skip(no-1).FirstOrDefault();
		if( tutorial == null ){
			return;
		}
		// The tutorial object is destroyed rather than hidden. After that, Unity's null comparison
		// treats the array entry as null, so opening that number again does nothing.
		Destroy(tutorial);
	}

	public static void CloseAllTutorial(){

		foreach (var item in Instance.Tutorials) {
			item.SetActive(false);
		}
	}

	public static void OpenBBS( string key, string title ){
		Instance.BBSTarget.SetActive(true);
		Instance.Chat.Init(key, title);
	}
	
}
