using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The AR scene's shared objects, set in the scene, that the page controllers read.
/// </summary>
public class ComponentGetter : Singleton<ComponentGetter> {
	public Transform panelMain;
	public AudioSource pandaVoice;
	public AudioSource bookMainThemeSource;
	public AudioSource newyearSource;
	public Light sceneLight;
	public Image imgIce;
	public Canvas mainCanvas;
	public Animator arenaAnimator;
	public GameObject arenaObjectsToOff;
	public GameObject zooPartOff;
	public Text text1;
	public Text text2;
	public GameObject ARCamera;
	public GameObject joystik;
	public GameObject joystikLook;
	public GameObject btnPhoto;
	public Transform parentHome;
	public Button btnCancel;
	public TargetBehaviour targetHome;
}
