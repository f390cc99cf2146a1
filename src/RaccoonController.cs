/// <summary>
/// The raccoon page; isBallEnter is set when the ball enters its goal (OnTriggerIn).
/// </summary>
public class RaccoonController : BaseSceneController {
	public bool isBallEnter = false;
}
