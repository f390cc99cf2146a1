/*
 * Runs a monkey and banana scene on a tracked marker. Tracking found borrows a shared ground
 * object from ComponentGetter, parents it here and plays the main theme. Tracking lost hides and
 * detaches that object, pauses the theme and saves the banana animation state so it can resume.
 * StartGame and StopGame switch between a play layout at scale 1 with the tree and game buttons
 * and an idle layout at scale 2, and Go fires the go trigger.
 */
using UnityEngine;

public class MonkeyController : BaseSceneController
{
	//пол
	public GameObject landObject;

	//дерево
	public GameObject objWood;

	//обезяна
	public GameObject obj;

	//кнопки старта и бегит
	public GameObject btnStart;
	public GameObject btnCancel;
	public GameObject btnGo;

	//анимация
	public Animator anim;

	//объект банана первый
	public GameObject objBanan1;

	//объект банана дальний
	public GameObject objBanan2;

	//анимация бананов
	public Animator animBanan;

	//тень
	public GameObject shadowObj;
	public GameObject shadowObjSecond;

	//Плей комюнити главной темы
	AudioSource mainThemeSource;
	float timeMain;
	int nameMain;



	void Start()
	{
		landObject = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
		if (!mainThemeSource) {
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}
	}

	void Update()
	{
		base.Update ();

		////////////сброс trigger
		if (anim.GetCurrentAnimatorStateInfo (0).IsName ("derevo")) {
			// Clears go once the derevo state is entered, so the trigger cannot start the sequence
			// again.
			anim.ResetTrigger ("go");
		}

	}

	public override void OnTrackingFoundAction()
	{
		if(landObject == null)
		{
			landObject = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
		}

		landObject.SetActive (true);

		// The shared object is placed under this page with zero local position and rotation and
		// unit scale.
		landObject.transform.parent = transform;
		landObject.transform.localPosition = new Vector3 (0, 0, 0);
		landObject.transform.localRotation = Quaternion.Euler (0, 0, 0);
		landObject.transform.localScale = new Vector3 (1, 1, 1);

		anim.enabled = true;
		// A hash of 0 means that no banana state has been saved yet.
		if (nameMain != 0) {
			animBanan.Play (nameMain, 0, timeMain);
		}

		base.OnTrackingFoundAction ();

		if (!mainThemeSource) {
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}
		if (mainThemeSource) {
			mainThemeSource.Play ();
		}
	}

	public override void OnTrackingLostAction()
	{
		if(landObject == null)
		{
			landObject = Singleton<ComponentGetter>.Instance.arenaObjectsToOff;
		}

		landObject.SetActive (false);

		landObject.transform.localScale = new Vector3 (1, 1, 1);
		landObject.transform.localRotation = Quaternion.Euler (0, 0, 0);

		// The object is unparented while hidden, and tracking found parents it here again.
		landObject.transform.parent = null;
							
		anim.enabled = false;
		// Keeps the banana Animator's state hash and normalized time for Play on the next tracking
		// found.
		timeMain = animBanan.GetCurrentAnimatorStateInfo (0).normalizedTime;
		nameMain = animBanan.GetCurrentAnimatorStateInfo (0).shortNameHash;

		base.OnTrackingLostAction ();

		if (!mainThemeSource) {
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}
		if (mainThemeSource) {
			mainThemeSource.Pause ();
		}
	}

	public void StartGame()
	{
		obj.transform.localScale = new Vector3 (1, 1, 1);

		shadowObj.SetActive (false);
		objWood.SetActive (true);
		shadowObjSecond.SetActive (true);

		btnStart.SetActive (false);
		btnGo.SetActive (true);
		btnCancel.SetActive (true);
	}

	public void StopGame()
	{
		obj.transform.localScale = new Vector3 (2, 2, 2);

		shadowObjSecond.SetActive (false);

		objWood.SetActive (false);
		shadowObj.SetActive (true);

		btnStart.SetActive (true);
		btnGo.SetActive (false);
		btnCancel.SetActive (false);
	}

	public void Go()
	{
		//trigger на запуск анимации обезьяны
		anim.SetTrigger ("go");
		// The cancel button is hidden while the go sequence runs, and OnCancel shows it again.
		btnCancel.SetActive (false);

	}

	public void Banan1On()
	{
		objBanan1.SetActive (true);
	}

	public void Banan2On()
	{
		objBanan2.SetActive (true);
	}

	public void Banan1Off()
	{
		objBanan1.SetActive (false);
		animBanan.SetTrigger ("idle");
	}

	public void Banan2Off()
	{
		objBanan2.SetActive (false);

	}

	public void GoEat()
	{
		animBanan.SetTrigger ("eat");
	}

	public void OnCancel()
	{
		btnCancel.SetActive (true);
	}
}
