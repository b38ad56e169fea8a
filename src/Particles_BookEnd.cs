/*
 * Starts the main particle system playing when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class Particles_BookEnd : MonoBehaviour
{
	[SerializeField]private ParticleSystem myParticles;
	[SerializeField]private ParticleSystem particles_Trail;
	[SerializeField]private Color[] particleColors;


	void Start ()
	{
		myParticles.Play ();
	}

	private void ChangeColor()
	{
	}
}
