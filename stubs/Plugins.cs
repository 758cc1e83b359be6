// Stand-ins (not the vendors' code) for the asset-store plug-ins and services the scripts call:
// Energy Bar Toolkit, the UGUI mini-map, Easy Touch's joystick, the ad service and the app store.
using System.Collections.Generic;
using EngineHost;
using UnityEngine;

namespace EnergyBarToolkit
{
	// Energy Bar Toolkit: a bar with a current and a maximum value
	public class EnergyBar : MonoBehaviour
	{
		public int valueCurrent;
		public int valueMax = 100;
		public void SetValueMax (int value) { valueMax = value; }
		public void SetValueCurrent (int value) { valueCurrent = value; }
	}

	// Energy Bar Toolkit: the bar's renderer, its colour only
	public class FilledRendererUGUI : MonoBehaviour
	{
		public Color spriteBarColor = Color.green;
	}
}

// UGUI mini-map: the icon of an object on the map
public class bl_MiniMapItem : MonoBehaviour
{
	public bool itemDestroyed;
	public void DestroyItem (bool immediate) { itemDestroyed = true; }
}

// Easy Touch: what a joystick event carries
public class MovingJoystick
{
	public Vector2 joystickAxis;
	public Vector2 joystickValue;
}

// Easy Touch: an on-screen joystick that sends its events by message to its receiver: the start event when
// touched, the move event every frame while touched, the end event on release
public class EasyJoystick : MonoBehaviour
{
	public GameObject receiverGameObject;
	public Vector2 speed = new Vector2 (1, 1);
	bool touched;
	Vector2 axis;

	public void ResetTouchIndex () { touched = false; }

	// the host's touch: a new touch sends the start event; while touched it only changes the axis
	public void Touch (Vector2 axis)
	{
		if (!isActiveAndOn) {
			return;
		}
		this.axis = axis;
		if (!touched) {
			touched = true;
			receiverGameObject.SendMessage ("On_JoystickMoveStart", Moving ());
		}
	}

	void Update ()
	{
		if (touched) {
			receiverGameObject.SendMessage ("On_JoystickMove", Moving ());
		}
	}

	MovingJoystick Moving ()
	{
		return new MovingJoystick { joystickAxis = axis, joystickValue = new Vector2 (axis.x * speed.x, axis.y * speed.y) };
	}

	public void Release ()
	{
		if (isActiveAndOn && touched) {
			touched = false;
			receiverGameObject.SendMessage ("On_JoystickMoveEnd", new MovingJoystick ());
		}
	}

	bool isActiveAndOn { get { return enabled && gameObject.activeInHierarchy; } }
}

// The ad service: an interstitial is always loaded; showing one prints a line
public static class AdManager
{
	public static bool duringGamePlay;
	public static int shownCount;
	public static bool IsInterstitialAvailable () { return true; }
	public static void ShowInterstial (bool isPaused)
	{
		shownCount++;
		Host.Print ("ad: interstitial shown");
	}
	internal static void Reset () { duringGamePlay = false; shownCount = 0; }
}

// The app store: registers the products; every purchase and restore is answered "not paid".
// Only a test's own call (TestPurchaseSucceeds) makes one succeed.
public class KTInApp : MonoBehaviour
{
	public delegate void KTInAppDelegate (string value);
	public event KTInAppDelegate KTPurchaseSuccessful;
	public event KTInAppDelegate KTPurchaseFailed;
	public event KTInAppDelegate KTRestorePurchaseSuccessful;
	public event KTInAppDelegate KTRestorePurchaseFailed;

	public List<string> products = new List<string> ();
	static KTInApp sharedInstance;

	void Awake () { sharedInstance = this; }

	public static KTInApp SharedController () { return sharedInstance; }

	public void InitializeInApps (string[] productIds, string[] names, bool consumable, bool restore)
	{
		products.AddRange (productIds);
	}

	public void BuyProduct (string productId)
	{
		Host.Print ("store: purchase of " + productId + " not paid");
		if (KTPurchaseFailed != null) KTPurchaseFailed ("not paid");
	}

	public void RestorePurchases ()
	{
		Host.Print ("store: restore not paid");
		if (KTRestorePurchaseFailed != null) KTRestorePurchaseFailed ("not paid");
	}

	public static void TestPurchaseSucceeds (string productId, bool restore = false)
	{
		KTInAppDelegate d = restore ? sharedInstance.KTRestorePurchaseSuccessful : sharedInstance.KTPurchaseSuccessful;
		if (d != null) d (productId);
	}
}
