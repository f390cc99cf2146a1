/*
 * Runs a turn-based skittles game: a kick aimed by the swinging arrow rolls the ball, and once the
 * ball slows, the tipped pieces are scored for whoever kicked. A stage value steps through start,
 * waiting and kick-in-progress states. Update waits for the ball to stop and also makes the AI
 * kick without input. Shots alternate, odd ones for player one and even ones for player two or the
 * AI, until roundCount shots; each turn stands the pieces and ball back up, and ScoreGeneral shows
 * the winner.
 */
using UnityEngine;

using UnityEngine.UI;

public class StegosavrController : BaseSceneController
{
	public Rigidbody ball;
	public Animator anim;
	public float force;
	private Vector3 direction;
	public RectTransform arrowObj;
	private float angle;
	private float xDir;
	/// <summary>
	/// Forward part of each kick direction; GoKick derives the sideways part from it by the aim
	/// angle.
	/// </summary>
	private float zDir = 0.5f;
	private float radian;
	public Arrow arrowScript;
	public Transform[] arrayOfWood;
	private Vector3[] defaultPos;
	private bool isMove;
	public Vector3 defPosBall;
	public GameObject[] pointHigh;
	/// <summary>
	/// Shots made in the current game; odd counts belong to player one, even ones to player two or
	/// the AI.
	/// </summary>
	private int countGame;
	private int countOneGeneral;
	private int countTwoGeneral;
	private bool isGameOne;
	private bool isGameTwo;
	public GameObject ArrowObj;
	public GameObject btnOne;
	public GameObject btnTwo;
	public GameObject btnKick;
	public GameObject btnReset;
	public GameObject scoreTable;
	public UnityEngine.UI.Text player2Name;
	public UnityEngine.UI.Text aiName;
	public UnityEngine.UI.Text player1Score;
	public UnityEngine.UI.Text player2Score;
	public UnityEngine.UI.Text aiScore;
	public GameObject resultWindow;
	public UnityEngine.UI.Text resultText;
	public I2.Loc.Localize resultLocalize;
	public UnityEngine.UI.Text gameInfo;
	BallAudio			ballAudioController;

	/// <summary>
	/// Starts outside any game, so Update does nothing with the stage until GameOne or GameTwo is
	/// called.
	/// </summary>
	GameProcessStage	currentGameStage = GameProcessStage.eExitFromGame;
	int					currentRoundNumber = 1;
	/// <summary>
	/// Total shots per game for both sides together: 6 gives three rounds each.
	/// </summary>
	int					roundCount = 6;

	enum GameProcessStage
	{
		eWaitHumanKick,
		eProgressHumanKick,
		eWaitAIKick,
		eProgressAIKick,
		eBallMove,
		eEndGame,
		eStartGame,
		eExitFromGame
	}

	void Start() 
	{
		// Starting world positions of the pieces, used by every reset that stands them up again.
		defaultPos = new Vector3[arrayOfWood.Length];

		for (int i = 0; i < arrayOfWood.Length; i++) 
		{
			defaultPos [i] = new Vector3 (arrayOfWood [i].position.x, arrayOfWood [i].position.y, arrayOfWood [i].position.z);
		}
			
		scoreTable.SetActive (false);
		btnKick.SetActive (false);
		btnReset.SetActive (false);
		resultWindow.SetActive (false);

		gameInfo.enabled = false;

		ballAudioController = ball.GetComponent<BallAudio> ();
	}

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction ();
		this.anim.enabled = true;

		if(Singleton<ComponentGetter>.Instance.bookMainThemeSource)
		{
			Singleton<ComponentGetter>.Instance.bookMainThemeSource.Play();
		}
	}

	public override void OnTrackingLostAction()
	{
		base.OnTrackingLostAction ();
		this.anim.enabled = false;

		if(Singleton<ComponentGetter>.Instance.bookMainThemeSource)
		{
			Singleton<ComponentGetter>.Instance.bookMainThemeSource.Pause();
		}
	}

	public void GoKick()
	{
		// arrowScript.isGo also serves as the ready flag: it is cleared here and set again only by
		// PrepareForGame and Again, so each turn is aimed once.
		if (arrowScript.isGo) 
		{
			anim.SetTrigger ("strike");

			arrowScript.isGo = false;

			if (currentGameStage == GameProcessStage.eWaitAIKick) 
			{
				// The AI aims at random between -19 and 19 degrees, which becomes about 6.3 either
				// side after the division below.
				angle = Random.Range (-19f, 19f);
			} 
			else 
			{
				// The arrow swings between -60 and 60, which euler angles report as 300 to 360 or
				// 0 to 60; z 330 gives angle 30, and z 30 gives -30.
				if (arrowObj.rotation.eulerAngles.z > 300) 
				{
					angle = 360 - arrowObj.rotation.eulerAngles.z;
				}
				else 
				{
					angle = -1 * arrowObj.rotation.eulerAngles.z;
				}
			}

			// Example: angle 30 becomes 10 degrees, and tan(10°) is about 0.176, so direction is
			// (0.088, 0, 0.5); the human's widest aim is 20 degrees either side.
			angle = angle / 3;

			radian = angle * Mathf.Deg2Rad;
			direction = new Vector3 (Mathf.Tan (radian) * zDir, 0, zDir);

			// Kick moves the ball only in these in-progress stages.
			if (currentGameStage == GameProcessStage.eWaitHumanKick) 
			{
				currentGameStage = GameProcessStage.eProgressHumanKick;
			} 
			else if (currentGameStage == GameProcessStage.eWaitAIKick) 
			{
				currentGameStage = GameProcessStage.eProgressAIKick;
			}

			btnKick.SetActive (false);
		}
	}

	public void GameOne()
	{
		PrepareForGame (true);
	}

	public void GameTwo()
	{
		PrepareForGame (false);
	}

	void SetGameInfo()
	{
		gameInfo.enabled = true;

		string gameInfoStr;

		// countGame is even before each of player one's shots, so 0 shows player one and 1 shows
		// the AI or player two.
		if ((countGame + 1) % 2 != 0) 
		{
			gameInfoStr = I2.Loc.LocalizationManager.GetTranslation("txt_dino_1Player");
		}
		else if (isGameOne)
		{
			gameInfoStr = I2.Loc.LocalizationManager.GetTranslation("txt_dino_ai");
		}
		else 
		{
			gameInfoStr	= I2.Loc.LocalizationManager.GetTranslation("txt_dino_2Player");
		}

		// The last character of the translated label is dropped before it goes into the hint.
		string playerName = gameInfoStr.Remove(gameInfoStr.Length - 1, 1);


		// roundCount / 2 is the number of rounds, so the first line reads like "1/3" followed by
		// the round label.
		gameInfo.text = currentRoundNumber.ToString() + "/" + (roundCount / 2) + " " + I2.Loc.LocalizationManager.GetTranslation("txt_dino_round") + "\n" + I2.Loc.LocalizationManager.GetTranslation("txt_dino_hit") + " " + playerName; 
	}



	private void PrepareForGame(bool isWithAI = false)
	{
		// Totals and shot count are cleared first, so UpdateScore and SetGameInfo below show 0 to
		// 0 with player one to kick.
		countGame = 0;
		countOneGeneral = 0;
		countTwoGeneral = 0;

		isGameOne = isWithAI;
		isGameTwo = !isWithAI;

		btnOne.SetActive (false);
		btnTwo.SetActive (false);

		scoreTable.SetActive (true);
		// Only the opponent's own name and score fields are shown: the AI's with isWithAI, player
		// two's otherwise.
		player2Name.enabled = !isWithAI;
		player2Score.enabled = !isWithAI;
		aiName.enabled = isWithAI;
		aiScore.enabled = isWithAI;

		arrowScript.isGo = true;
		ArrowObj.SetActive (true);
		btnReset.SetActive (true);

		UpdateScore ();
		SetGameInfo ();

		// The next Update sees this stage, shows the kick button and moves on to waiting for the
		// human.
		currentGameStage = GameProcessStage.eStartGame;
	}

	private void UpdateScore()
	{
		player1Score.text = countOneGeneral.ToString();

		if (isGameOne) 
		{
			aiScore.text = countTwoGeneral.ToString();
		} 
		else 
		{
			player2Score.text = countTwoGeneral.ToString();
		}
	}

	public void GameExit()
	{
		currentGameStage = GameProcessStage.eExitFromGame;

		// The reset trigger is set and any pending strike cleared, so no kick starts after
		// leaving.
		anim.SetTrigger ("reset");
		anim.ResetTrigger ("strike");

		// A ball still rolling is not scored after the exit.
		isMove = false;

		btnOne.SetActive (true);
		btnTwo.SetActive (true);
		ArrowObj.SetActive (false);
		btnReset.SetActive (false);
		scoreTable.SetActive (false);
		resultWindow.SetActive (false);
		btnKick.SetActive (false);

		gameInfo.enabled = false;

		currentRoundNumber = 1;

		for (int i = 0; i < arrayOfWood.Length; i++) 
		{
			// Each piece goes back to its saved position with x rotation 270, kept kinematic only
			// while it is moved.
			arrayOfWood [i].gameObject.GetComponent<Rigidbody>().isKinematic = true;
			arrayOfWood [i].position = new Vector3 (defaultPos [i].x, defaultPos [i].y, defaultPos [i].z);
			arrayOfWood [i].localRotation = Quaternion.Euler (270, 0, 0);
			arrayOfWood [i].gameObject.GetComponent<Rigidbody>().isKinematic = false;
		}

		ball.isKinematic = true;
		ball.transform.localPosition = defPosBall;
		ballAudioController.isFirstTouch = false;
		ball.isKinematic = false;
	}

	public void Kick()
	{
		if (currentGameStage == GameProcessStage.eProgressAIKick || currentGameStage == GameProcessStage.eProgressHumanKick) 
		{
			ArrowObj.SetActive (false);
			// The push of one physics step is given to the velocity at once: an added force would
			// show only after the next step, and Update would score the still ball first.
			ball.velocity += direction * force * Time.fixedDeltaTime / ball.mass;
			isMove = true;
		}
	}

	public override void Update ()
	{
		base.Update ();

		if (isMove) 
		{
			// Below 0.1 units per second the ball counts as stopped; isMove is cleared first, so
			// the shot is scored once.
			if (ball.velocity.magnitude < 0.1f) 
			{
				isMove = false;
				Score ();
			}
		}

		if (currentGameStage == GameProcessStage.eStartGame) 
		{
			btnKick.SetActive (true);
			currentGameStage = GameProcessStage.eWaitHumanKick;
		} 
		else if (currentGameStage == GameProcessStage.eWaitAIKick) 
		{
			// The AI has no button: GoKick runs every frame in this stage, acts once
			// arrowScript.isGo allows it, and moves the stage to eProgressAIKick.
			GoKick ();
		}
	}

	public void Score ()
	{
		int score = 0;
		countGame++;

		for (int i = 0; i < arrayOfWood.Length; i++) {

			// A piece counts when the line from it to its pointHigh marker leans more than 5
			// degrees from world up, so pointHigh needs an entry for each piece; 4 tilted of 10
			// scores 4.
			if (Vector3.Angle (pointHigh [i].transform.position - arrayOfWood [i].transform.position, Vector3.up) > 5)
			{
				score++;
			}
		}

		// Odd shots go to player one; each even shot closes a round.
		if (countGame % 2 != 0) 
		{
			countOneGeneral += score;
		} 
		else 
		{
			countTwoGeneral += score;
			currentRoundNumber++;
		}

		UpdateScore ();

		// With roundCount 6, shots 1 to 5 lead to Again and the sixth to the result.
		if (countGame < roundCount) {
			Again ();
		} else {
			ScoreGeneral ();
		}
	}

	public void Again()
	{
		// SetGameInfo reads the countGame that Score has just raised, so it names the next kicker.
		SetGameInfo ();

		for (int i = 0; i < arrayOfWood.Length; i++) {
			arrayOfWood [i].gameObject.GetComponent<Rigidbody>().isKinematic = true;
			arrayOfWood [i].position = new Vector3 (defaultPos [i].x, defaultPos [i].y, defaultPos [i].z);
			arrayOfWood [i].localRotation = Quaternion.Euler (270, 0, 0);
			arrayOfWood [i].gameObject.GetComponent<Rigidbody>().isKinematic = false;
		}

		ball.transform.localPosition = defPosBall;
		ballAudioController.isFirstTouch = false;
		arrowScript.isGo = true;

		// With the AI, a human shot hands over to the AI, whose kick then comes from Update; after
		// the AI's shot, the button and arrow come back for the human.
		if (isGameOne) 
		{
			if (currentGameStage == GameProcessStage.eProgressHumanKick) 
			{
				currentGameStage = GameProcessStage.eWaitAIKick;
			}
			else if (currentGameStage == GameProcessStage.eProgressAIKick) 
			{
				currentGameStage = GameProcessStage.eWaitHumanKick;
				btnKick.SetActive (true);
				ArrowObj.SetActive (true);
			}
		} 
		else 
		{
			// Two players share the human stages and the same button, so only the stage is reset;
			// whose turn it is follows countGame.
			if (currentGameStage == GameProcessStage.eProgressHumanKick) 
			{
				currentGameStage = GameProcessStage.eWaitHumanKick;
			}

			btnKick.SetActive (true);
			ArrowObj.SetActive (true);
		}
	}

	public void ScoreGeneral ()
	{
		gameInfo.enabled = false;

		currentRoundNumber = 1;

		resultText.text = I2.Loc.LocalizationManager.GetTranslation("txt_dino_win");

		// A win for player one, or for player two in a two-player game, appends the number and
		// label to the win text; an AI win or a draw replaces the text.
		if (countOneGeneral > countTwoGeneral) 
		{
			resultText.text += " 1 " + I2.Loc.LocalizationManager.GetTranslation("txt_dino_Player") + "!" ;
		}
		else if (countOneGeneral < countTwoGeneral) 
		{
			if (isGameOne) 
			{
				resultText.text = I2.Loc.LocalizationManager.GetTranslation("txt_dino_winAI");
			}
			else 
			{
				resultText.text += " 2 " + I2.Loc.LocalizationManager.GetTranslation("txt_dino_Player") + "!";
			}
		}
		else 
		{
			resultText.text = I2.Loc.LocalizationManager.GetTranslation("txt_dino_draw");
		}

		btnOne.SetActive (false);
		btnTwo.SetActive (false);
		ArrowObj.SetActive (false);
		resultWindow.SetActive (true);
		btnKick.SetActive (false);

		// Pieces and ball are put back for the next game while the result window is shown.
		for (int i = 0; i < arrayOfWood.Length; i++) 
		{
			arrayOfWood [i].gameObject.GetComponent<Rigidbody>().isKinematic = true;
			arrayOfWood [i].position = new Vector3 (defaultPos [i].x, defaultPos [i].y, defaultPos [i].z);
			arrayOfWood [i].localRotation = Quaternion.Euler (270, 0, 0);
			arrayOfWood [i].gameObject.GetComponent<Rigidbody>().isKinematic = false;
		}
		ball.transform.localPosition = defPosBall;
		ballAudioController.isFirstTouch = false;
	}
}
