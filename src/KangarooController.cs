/*
 * Runs a color-matching jump game: Generate gives the moving block a random color, waits a second,
 * and then Update slides the block toward the kangaroo while the player presses a color button. A
 * correct press sets isJump, so the Barier trigger makes the kangaroo jump; without one, the Push
 * and Stop triggers play push and reverse and send the block back. StopAllCoroutines on tracking
 * loss and in StopGame cuts Generate off, and the generate flag records that it must be started
 * again. Tracking changes also play and pause the shared main theme.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class KangarooController : BaseSceneController
{
	public GameObject[] animatedObj;

	//анимационный компонент
	public Animator anim;

	//Смотритель одного блока
	public GameObject objJump;

	//Родитель кенгурёнка
	public GameObject obj;

	//флаг для запуска перемещения блоков
	bool isRun;

	//флаг возврата блоков
	bool isRunReverse;

	//флаг  для задержек
	bool isJump;

	//флаг для блокировки кадра, когда заценили анимацию %)
	bool isBlock;

	//для для старта/остановки игры
	bool isGame;

	//Кнопка старта
	public GameObject btnStart;

	//Кнопки с цветами
	public GameObject[] btnColor;

	//Кнопка остановки
	public GameObject btnStop;

	//комюнити
	public AudioSource mainThemeSource;

	//материал для разных цветов
	public MeshRenderer meshMat;

	//Для теней
	public GameObject shadowObj;
	public GameObject shadowObjSecond;

	//ID вращающегося объекта
	int genId;

	//Кэш для возврата скорости ленты
	float speedCache;

	//флаг для задержки
	bool generate;



	void Start()
	{
		
		objJump.SetActive (false);
		ButtonControl (false);
		// speedCache keeps this value so StopGame can undo the doubling and halving done by
		// AnimatedGoSpeed and AnimatedStopSpeed.
		speedCache = speed;

		// When none is assigned, the theme source is taken from ComponentGetter; each tracking
		// handler repeats this check.
		if(!mainThemeSource)
		{
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}
	}

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction ();

		anim.enabled = true;

		if(!isGame)
		{
			objJump.SetActive (false);
		}

		if(!mainThemeSource)
		{
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}

		if (mainThemeSource)
		{
			mainThemeSource.Play ();
		}

		// generate still being true means a Generate was cut off by a tracking loss, so it is
		// started again to finish its wait and launch the block.
		if(generate)
		{
			StartCoroutine (Generate ());
		}
	}

	public override void OnTrackingLostAction()
	{
		base.OnTrackingLostAction ();

		anim.enabled = false;

		if(!mainThemeSource)
		{
			mainThemeSource = Singleton<ComponentGetter>.Instance.bookMainThemeSource;
		}

		if (mainThemeSource)
		{
			mainThemeSource.Pause ();
		}

		// This stops a pending Generate mid-wait; generate stays true so that tracking found
		// restarts it.
		StopAllCoroutines ();
	}

	public float speed = 1.0f; 

	public float startPos = 16;
	public float endPos = -16;

	public override void Update()
	{
		base.Update ();

		////////////сброс trigger
		if (anim.GetCurrentAnimatorStateInfo (0).IsName ("jump")) {
			// Clears the jump trigger once the jump state is entered, so a leftover trigger cannot
			// start another jump.
			anim.ResetTrigger ("jump");
		}

		///////////прокрутка блоков
		if (isRun) 
		{	
			// Moves the block along its own -Z axis at speed units per second while its local x is
			// above endPos, then puts it back at startPos and generates the next block.
			if (objJump.transform.localPosition.x > endPos) {
				objJump.transform.Translate (new Vector3 (0, 0, -Time.deltaTime * speed));
			} 
			else 
			{
				objJump.transform.localPosition = new Vector3 (startPos, objJump.transform.localPosition.y, objJump.transform.localPosition.z);
				isRun = false;
				StartCoroutine (Generate ());
			}
		}

		///////////обратные блоки
		if (isRunReverse) {
			// After a Stop hit, the block goes back ten times faster until its local x reaches
			// startPos, and then Generate makes a new one.
			if (objJump.transform.localPosition.x < startPos) {
				objJump.transform.Translate (new Vector3 (0, 0, Time.deltaTime * speed * 10));
			} else {
				isRunReverse = false;
				StartCoroutine (Generate ());
			}
		}

		///////////Показ блоков если не начата игра
		if (!isGame)
		{
			// Outside a game the block stays hidden; during a game it is shown except while
			// Generate is waiting.
			objJump.SetActive (false);
		}
		else if (!generate) 
		{
			objJump.SetActive (true);
		}
	}

	//Старт игры
	public void StartGame()
	{
		shadowObj.SetActive (false);

		// The block restarts from startPos, and the kangaroo is moved and scaled to 1 for play;
		// StopGame returns it to the origin at scale 2.
		objJump.transform.localPosition = new Vector3 (startPos, objJump.transform.localPosition.y, objJump.transform.localPosition.z);

		StartCoroutine (Generate ());
		obj.transform.localPosition = new Vector3 (10.93f, 0, 0);
		obj.transform.localScale = new Vector3 (1, 1, 1);

		ButtonControl (true);

		btnStart.SetActive (false);
		btnStop.SetActive (true);
		isGame = true;

		//trigger на бег
		anim.SetTrigger ("run");
	}

	//быключение игры
	public void StopGame()
	{
		////////////trigger на покой
		anim.SetTrigger ("idle");
		shadowObjSecond.SetActive (false);
		shadowObj.SetActive (true);

		isGame = false;
		objJump.SetActive (false);
		ButtonControl (false);
		isRun = false;
		isRunReverse = false;
		isJump = false;
		isBlock = false;

		obj.transform.localPosition = new Vector3 (0, 0, 0);
		obj.transform.localScale = new Vector3 (2, 2, 2);

		btnStart.SetActive (true);
		btnStop.SetActive (false);

		AnimatedStop ();
		// Undoes any speed changes made by AnimatedGoSpeed and AnimatedStopSpeed.
		speed = speedCache;
		StopAllCoroutines ();
		// A Generate cut off here must not restart when the page is found again.
		generate = false;
	}

	public void OnTriggerEnter(Collider col)
	{
		// Each trigger is matched by the collider object's name, and a correct press turns the
		// barrier hit into a jump.
		if(col.gameObject.name == "Barier" && isJump)
			anim.SetTrigger ("jump");

		// isBlock lets the push play once per block; Generate clears it for the next block.
		if(col.gameObject.name == "Push" && !isJump && !isBlock)
		{
			anim.SetTrigger ("push");
			ButtonControl (false);
			isBlock = true;
		}

		// Without a correct press, the Stop hit ends the forward run and starts the fast return in
		// Update.
		if(col.gameObject.name == "Stop" && !isJump)
		{
			isRun = false;
			isRunReverse = true;
			anim.SetTrigger ("reverse");
		}
	}

	IEnumerator Generate()
	{
		generate = true;

		objJump.SetActive (false);
		// The integer Random.Range excludes the upper bound, so genId is 0, 1 or 2 and every case
		// below can occur.
		genId = Random.Range(0,3);

		switch (genId) 
		{
		case 0:
			meshMat.material.color = Color.red; 
			break;
		case 1:
			meshMat.material.color = Color.blue; 
			break;
		case 2:
			meshMat.material.color = Color.green; 
			break;
		}

		// During this second generate is true, so Update keeps the block hidden.
		yield return new WaitForSeconds (1);

		isJump = false;
		isRun = true;
		isBlock = false;

		//trigger на запуск анимации блоков
		anim.SetTrigger ("rotate");

		objJump.SetActive (true);
		shadowObjSecond.SetActive (true);

		ButtonControl (true);

		generate = false;
	}

	public void PressButton(Button btn)
	{
		// Only the button matching the block color sets isJump; for example, genId 1 (blue) needs
		// ButtonBlue.
		if (btn.name == "ButtonRed" && genId == 0) {
			isJump = true;
		}

		if (btn.name == "ButtonBlue" && genId == 1) {
			isJump = true;
		}

		if (btn.name == "ButtonGreen" && genId == 2) {
			isJump = true;
		}

		// Any press hides the color buttons, so each block gets one guess.
		ButtonControl (false);

	}

	public void ButtonControl(bool enable)
	{
		for (int i = 0; i < btnColor.Length; i++) {
			btnColor [i].SetActive (enable);
		}
	}

	public void AnimatedGo()
	{
		// Skipped while layer 0 of the Animator is in a transition.
		if (!anim.IsInTransition(0))
		{
			for (int i = 0; i < animatedObj.Length; i++) {
				animatedObj [i].GetComponent<AnimatedUVs> ().enabled = true;
			}
		}
	}

	public void AnimatedStop()
	{
		for (int i = 0; i < animatedObj.Length; i++) {
			animatedObj [i].GetComponent<AnimatedUVs> ().enabled = false;
		}
		Debug.Log ("stop");
	}

	public void AnimatedGoSpeed()
	{
		if(isGame)
		{
			for (int i = 0; i < animatedObj.Length; i++) {
				animatedObj [i].GetComponent<AnimatedUVs> ().enabled = true;
			}
			// Doubles the speed only during a game, while AnimatedStopSpeed halves it without that
			// check; for example, 1 becomes 2 and then 1 again, and StopGame restores speedCache
			// in either case.
			speed = speed * 2;
		}
	}

	public void AnimatedStopSpeed()
	{
		for (int i = 0; i < animatedObj.Length; i++) {
			animatedObj [i].GetComponent<AnimatedUVs> ().enabled = false;
		}
		speed = speed / 2;
	}

}
