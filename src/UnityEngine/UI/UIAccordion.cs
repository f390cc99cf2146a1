/*
 * Holds accordion settings for a vertical UI list: a transition mode, Instant or Tween, its
 * duration (0.3 seconds by default) and the active element, exposed as properties over serialized
 * fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unity adds these three components, if missing, when this one is added.
	/// </summary>
	[RequireComponent(typeof(VerticalLayoutGroup))]
	[RequireComponent(typeof(ContentSizeFitter))]
	[RequireComponent(typeof(ToggleGroup))]
	public class UIAccordion : MonoBehaviour {

		public enum Transition {
			Instant,
			Tween
		}

		[SerializeField]
		private Transition m_Transition;
		
		[SerializeField]
		private float m_TransitionDuration = 0.3f;

		private Transform m_activeAccrodionElement;


		public UIAccordion.Transition transition{
			get{
				return m_Transition;
			}
			set{
				m_Transition = value;
			}
		}
		
		public float transitionDuration{
			get{
				return m_TransitionDuration;
			}
			set{
				m_TransitionDuration = value;
			}
		}
		
		public Transform activeAccrodionElement{
			get{
				return m_activeAccrodionElement;
			}
			set{
				m_activeAccrodionElement = value;
			}
		}
	}
}
