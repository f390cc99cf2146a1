/*
 * Shows song lyrics on two alternating text strips timed to an AudioSource, with strip one taking
 * the even entries of strParametres and strip two the odd ones. Update starts a strip once the
 * audio time reaches its entry's start time, advances a _Progress value on its material across the
 * strip's width, and then SetNewOne or SetNewTwo loads the entry two ahead. PlaySound toggles play
 * and pause, StopSound stops, and the tracking handlers pause and resume the audio and the strips.
 * goOne and goTwo mark moving strips, while pauseOne and pauseTwo remember which ones to resume.
 */
using UnityEngine;
using UnityEngine.UI;

public class KaraokeController : MonoBehaviour
{
	private Text text1;
	private Text text2;

	private bool goOne;
	private bool goTwo;
	private bool pauseOne;
	private bool pauseTwo;

	private bool pause;
	private bool pauseLost;

	private float speed1;
	private float speed2;
	private float progress1;
	private float progressEnd1;
	private float progress2;
	private float progressEnd2;

	/// <summary>
	/// Update reads entries 0 and 1 every frame, before the block flags are checked, so at least
	/// two entries are needed.
	/// </summary>
	public StringParametres[] strParametres;

	private int index1 = 0;
	private int index2 = 1;

	// Blocked until PlaySound starts the song and sets up the strips.
	private bool block1 = true;
	private bool block2 = true;

	public AudioSource audioclip;

	public Image imgBtn;
	public Sprite sprPlay;
	public Sprite sprPause;

	private RectTransform rect1;
	private RectTransform rect2;

	void Start()
	{

	}

	public void OnTrackingFound() //////////////////////////Возврат фокуса камеры
	{
		// Resumes only what a tracking loss paused; audio paused with the button waits for
		// PlaySound.
		if (pauseLost)
		{
			audioclip.UnPause();
			if (pauseOne)
			{
				pauseOne = false;
				goOne = true;
			}
			if (pauseTwo)
			{
				pauseTwo = false;
				goTwo = true;
			}
			if (text1)
			{
				text1.gameObject.SetActive (true);
				text1.text = strParametres [index1].stringText;
				text1.material.SetFloat ("_Progress", progress1);
			}
			if (text2)
			{
				text2.gameObject.SetActive (true);
				text2.text = strParametres [index2].stringText;
				text2.material.SetFloat ("_Progress", progress2);
			}
			pauseLost = false;
		
		}
		if (pause)
		{
			if (text1)
			{
				text1.gameObject.SetActive (true);
				text1.text = strParametres [index1].stringText;
				text1.material.SetFloat ("_Progress", progress1);
			}
			if (text2)
			{
				text2.gameObject.SetActive (true);
				text2.text = strParametres [index2].stringText;
				text2.material.SetFloat ("_Progress", progress2);
			}
		}
	}

	public void OnTrackingLost() //////////////////////////Потеря фокуса камеры
	{
		// Only a song that is playing gets paused and marked pauseLost, so a song that is already
		// paused or stopped is not resumed on tracking found.
		if (audioclip.isPlaying)
		{
			audioclip.Pause();
			pauseLost = true;
			if (goOne) 
			{
				pauseOne = true;
				goOne = false;
			}
			if (goTwo)
			{
				pauseTwo = true;
				goTwo = false;
			}
		}
		if (text1)
		{
			text1.gameObject.SetActive (false);
		}
		if (text2)
		{
			text2.gameObject.SetActive (false);
		}
	}

	void Update()
	{
		// The clip time is rounded to one decimal place; block1 stops the strip from starting
		// again until SetNewOne loads the next line.
		if (((float)System.Math.Round (audioclip.time, 1) >= strParametres [index1].stringStartTime) && block1 == false)  ///Включение блоков текста по времени
		{ 
			GoOneText (); ////////Запускаем первый блок
			block1 = true;
		}

		if (((float)System.Math.Round (audioclip.time, 1) >= strParametres [index2].stringStartTime) && block2 == false)   ///Включение блоков текста по времени
		{
			GoTwoText (); ////////Запускаем второй блок
			block2 = true;
		}

		if (goOne) ////////Логика первого блока текста
		{
			// Progress goes from -width/2 to width/2; for example, width 400 with pauseAfterString
			// 4 gives speed1 100, so the sweep takes 4 seconds.
			progress1 += Time.deltaTime * speed1;
			text1.material.SetFloat ("_Progress", progress1);
			// After the last even entry, SetNewOne changes nothing and block1 stays true, so the
			// strip stays still.
			if (progress1 > progressEnd1) { goOne = false; SetNewOne (); } ////конец ланты
		}

		if (goTwo)////////Логика второго блока текста
		{
			progress2 += Time.deltaTime * speed2;
			text2.material.SetFloat ("_Progress", progress2);
			if (progress2 > progressEnd2) { goTwo = false; SetNewTwo (); }
		}
	}

	public void PlaySound() //////////////////////////Запуск комюнити музыки
	{
		if (audioclip.isPlaying == false) ////Включенние комюнити
		{
			imgBtn.sprite = sprPause;
			// Resuming from a button pause keeps the strip positions and restarts only the strips
			// that were moving.
			if (pause)
			{
				audioclip.Play();
				if (pauseOne)
				{
					pauseOne = false;
					goOne = true;
				}
				if (pauseTwo)
				{
					pauseTwo = false;
					goTwo = true;
				}
				pause = false;
			}
			else
			{
				// A fresh start resets the strips to entries 0 and 1 and clears block1 and block2
				// so that Update can start them.
				audioclip.Play();
				pause = false;
				pauseOne = false;
				pauseTwo = false;
				speed1 = 0;
				speed2 = 0;
				progress1 = 0;
				progressEnd1 = 0;
				progress2 = 0;
				progressEnd2 = 0;
				index1 = 0;
				index2 = 1;
				block1 = false;
				block2 = false;

				// The texts come from ComponentGetter, and each strip runs from -width/2 to
				// +width/2 of its RectTransform.
				text1 = Singleton<ComponentGetter>.Instance.text1;///////////////////Подгоняем размер ленты и ставим нужный текст
				text1.text = strParametres [index1].stringText;
				progress1 = -text1.gameObject.GetComponent<RectTransform> ().sizeDelta.x / 2;
				progressEnd1 = text1.gameObject.GetComponent<RectTransform> ().sizeDelta.x / 2;
				rect1 = text1.gameObject.GetComponent<RectTransform> ();
				text1.material.SetFloat ("_Progress", -text1.gameObject.GetComponent<RectTransform> ().sizeDelta.x / 2);
				text1.gameObject.SetActive (true);

				text2 = Singleton<ComponentGetter>.Instance.text2;////////////////////Подгоняем размер ленты и ставим нужный текст
				text2.text = strParametres [index2].stringText;
				progress2 = -text2.gameObject.GetComponent<RectTransform> ().sizeDelta.x / 2;
				progressEnd2 = text2.gameObject.GetComponent<RectTransform> ().sizeDelta.x / 2;
				rect2 = text2.gameObject.GetComponent<RectTransform> ();
				text2.material.SetFloat ("_Progress", -text2.gameObject.GetComponent<RectTransform> ().sizeDelta.x / 2);
				text2.gameObject.SetActive (true);
			}
		}
		else //////Пауза комюнити
		{ 
			imgBtn.sprite = sprPlay;
			audioclip.Pause ();
			pause = true;
			if (goOne)
			{
				pauseOne = true;
				goOne = false; 
			}
			if (goTwo)
			{
				pauseTwo = true;
				goTwo = false;
			}
		}
	}

	public void StopSound() //////////////////////////Остановка комюнити музыки
	{
		imgBtn.sprite = sprPlay;
		audioclip.Stop ();
		// With pause cleared, the next PlaySound takes the fresh-start branch, which also resets
		// pauseOne and pauseTwo.
		pause = false;
		goOne = false;
		goTwo = false;
		if (text1)
		{
			text1.gameObject.SetActive (false);
		}
		if (text2)
		{
			text2.gameObject.SetActive (false);
		}
	}

	public void GoOneText() //////////////////////////Включить первую ленту
	{
		// One full-width pass lasts pauseAfterString seconds; with a zero value, the float
		// division gives infinity and the strip ends in one frame.
		speed1 = rect1.sizeDelta.x / strParametres [index1].pauseAfterString;
		goOne = true;
	}

	public void GoTwoText() //////////////////////////Включить вторую ленту
	{
		speed2 = rect2.sizeDelta.x / strParametres [index2].pauseAfterString;
		goTwo = true;
	}

	public void SetNewOne() //////////////////////////Установить новый текст в первый блок
	{
		// Steps by two to stay on even entries, so with six entries index1 goes 0, 2, 4 and then
		// stops, because 6 is not below the length.
		if (index1 + 2 < strParametres.Length) {
			index1 = index1 + 2;
			block1 = false;
			text1.text = strParametres [index1].stringText;
			progress1 = -rect1.sizeDelta.x / 2;
			progressEnd1 = rect1.sizeDelta.x / 2;
			text1.material.SetFloat ("_Progress", progress1);  
		}
	}

	public void SetNewTwo() //////////////////////////Установить новый текст во второй блок
	{
		// Odd entries work the same way: with six entries index2 goes 1, 3, 5.
		if (index2 + 2 < strParametres.Length) {
			index2 = index2 + 2;
			block2 = false;
			text2.text = strParametres [index2].stringText;
			progress2 = -rect2.sizeDelta.x / 2;
			progressEnd2 = rect2.sizeDelta.x / 2;
			text2.material.SetFloat ("_Progress", progress2);
		}
	}
}
