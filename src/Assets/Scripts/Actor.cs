using UnityEngine;

// A character that speaks: ThoughtSpeech shows it talking through its Animator
public class Actor : MonoBehaviour
{
}
