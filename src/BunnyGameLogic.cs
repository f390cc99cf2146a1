/*
 * A timed carrot-collecting minigame driven from the player character. Start scatters the carrots
 * at random inside a rectangle around carrotsCenter and saves the character's starting pose.
 * StartGame opens a 60-second round that Update counts down. OnTriggerEnter counts each tagged
 * carrot the character touches and ends the round early once all are taken; EndGame then shows the
 * result. ReplyGame, reached through PrepareGame once Start has run, resets the pose, labels,
 * counter and carrots, and NewYearController sets nyController so ExitFromGame can hand control
 * back.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityStandardAssets.Characters.ThirdPerson;

public class BunnyGameLogic : MonoBehaviour
{
	/// <summary>
	/// Seconds left in the round; StartGame resets it to 60 and Update subtracts frame time only
	/// while isGamePlaying is true.
	/// </summary>
	private float secCount = 60.0f;
	/// <summary>
	/// Start overwrites this with the number of carrot transforms, so a round ends early only when
	/// every carrot is picked up.
	/// </summary>
	public int carrotsToCollect = 3;
	public float xLenght = 20;
	public float zLenght = 20;
	private Vector3 startPosition;
	private Quaternion startRotation;
	/// <summary>
	/// Carrots collected this round; ReplyGame resets it to 0.
	/// </summary>
	private int curentItemValue;
	public Text timeText;
	private bool isGamePlaying;
	public Image stickController;
	public GameObject questWindow;
	public GameObject resultWindow;
	public Text resultText;
	public Text carrotsLabel;
	public ThirdPersonUserControl userControl;
	public Transform carrotsCenter;
	public Transform[] carrotsTransfrom;
	public NewYearController nyController;
	/// <summary>
	/// Set at the end of Start, so PrepareGame skips the reset before Start has already laid out a
	/// fresh round.
	/// </summary>
	private bool isGameInitialized;
	private AudioSource effectsSrc;
	public AudioClip stepSound;
	public AudioClip collectSound;
	/// <summary>
	/// Height read from the first carrot in Start; every repositioned carrot keeps it, so only x
	/// and z are random.
	/// </summary>
	private float carrotsYPos;

	private void RepositionateCarrots()
	{
		float xPos = carrotsCenter.position.x;
		float zPos = carrotsCenter.position.z;
		for (int i = 0; i < carrotsTransfrom.Length; i++) {
			// Example: with the center at x = 5 and xLenght = 20, x is drawn from -15 to 25, so
			// the area spans 2·xLenght by 2·zLenght.
			carrotsTransfrom[i].position = new Vector3(Random.Range(xPos - xLenght, xPos + xLenght), carrotsYPos, Random.Range(zPos - zLenght, zPos + zLenght));
			carrotsTransfrom[i].gameObject.SetActive(true);
			// Carrots hidden on pickup are reactivated above and their tween restarts from the
			// beginning.
			carrotsTransfrom[i].gameObject.GetComponent<DOTweenAnimation>().DORestart(true);
		}
	}

	public void ExitFromGame()
	{
		stickController.enabled = false;
		isGamePlaying = false;
		nyController.ExitFromGame();
	}

	public void PrepareGame()
	{
		if (isGameInitialized)
		{
			ReplyGame();
		}
	}

	private void Start()
	{
		carrotsToCollect = carrotsTransfrom.Length;
		// Needs at least one carrot; an empty array throws here.
		carrotsYPos = carrotsTransfrom[0].position.y;
		stickController.enabled = false;
		questWindow.SetActive(true);
		resultWindow.SetActive(false);
		userControl.isInputEnabled = false;
		// The local pose is saved so ReplyGame can put the character back at the spot where the
		// scene began.
		startPosition = transform.localPosition;
		startRotation = transform.localRotation;
		RepositionateCarrots();
		isGameInitialized = true;
		effectsSrc = GetComponent<AudioSource>();
	}

	public void ReplyGame()
	{
		questWindow.SetActive(true);
		resultWindow.SetActive(false);
		transform.localRotation = startRotation;
		transform.localPosition = startPosition;
		timeText.text = ": 00";
		carrotsLabel.text = ": 00";
		curentItemValue = 0;
		RepositionateCarrots();
	}

	public void StartGame()
	{
		secCount = 60.0f;
		isGamePlaying = true;
		userControl.isInputEnabled = true;		
		stickController.enabled = true;
		questWindow.SetActive(false);
	}

	public void SetTimeLabel()
	{
		// The "00" format rounds, so 7.6 seconds reads "08"; Max turns a negative remainder into
		// "00".
		timeText.text = ": " + Mathf.Max(secCount, 0f).ToString("00");
	}

	private void EndGame()
	{
		isGamePlaying = false;
		stickController.enabled = false;
		string plural;
		// Russian plural forms: 1 and 21 take "морковку"; 2, 3 and 4 take "морковки"; 0, 5 and 11
		// to 14 take "морковок".
		if (curentItemValue%10 == 1 && curentItemValue%100 != 11)
			plural = " морковку";
		else if ((curentItemValue%10 == 2 || curentItemValue%10 == 3 || curentItemValue%10 == 4) && (curentItemValue%100 < 12 || curentItemValue%100 > 14))
			plural = " морковки";
		else
			plural = " морковок";
		resultText.text = "Ты собрал " + curentItemValue + plural;
		resultWindow.SetActive(true);
		userControl.isInputEnabled = false;
	}

	// Update is called once per frame
	private void Update ()
	{
		if (isGamePlaying)
		{
			secCount -= Time.deltaTime;
			// The label is refreshed after EndGame, so the final time can read slightly below zero;
			// the label shows it as "00".
			if (secCount <= 0f)
			{
				EndGame();
			}
			SetTimeLabel();
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		if (col.transform.tag == "ObjectToCollect")
		{
			curentItemValue++;
			carrotsLabel.text = ": " + curentItemValue.ToString("00");
			effectsSrc.PlayOneShot(collectSound);
			// Equality means the round ends the moment the last carrot is counted.
			if (curentItemValue == carrotsToCollect)
				EndGame();
			// Hiding the carrot stops it from being counted again; RepositionateCarrots brings it
			// back next round.
			col.gameObject.SetActive(false);
		}
	}

	public void PlayStepSound()
	{
		effectsSrc.PlayOneShot(stepSound);
	}
}
