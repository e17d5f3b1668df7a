/*
 * Animates one puzzle piece on the board, either as a half turn about the Y axis (a flip) or as a
 * stepwise turn about the Z axis, and reports each finished move to the game logic through
 * FlipComplete. Initialize must run first, because it attaches the selection particle effect that
 * every other method shows or hides. FlipPiece, RotatePiece and ForceRotatePiece only set a target
 * angle and raise a flag. Update then turns the piece toward that target at a fixed angular speed
 * each frame, and cuts the last step short so the total turn lands exactly on the target.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using UnityEngine.SceneManagement;
using Assets.SimpleAndroidNotifications;
using TMPro;

public class HiddenScenesPiece : MonoBehaviour {

	public int pieceId;
	public int pieceSlot;
	
	public bool flipped;

	private HiddenScenesGameLogic model;
	private ParticleSystem selectedParticles;

	/// <summary>
	/// Flips and rotations share rotateCurrent and rotateTarget, so starting one while the other is
	/// running takes over its progress.
	/// </summary>
	private float rotateCurrent;
	private float rotateStartTime;
	private float rotateTarget;
	private bool flipping;
	private bool rotating;

	public int targetRotationIndex;
	private int currentRotationIndex;

	public int maxRotations;

	public Vector3 originalPosition;

	/// <summary>
	/// The particle effect is parented to the piece and offset by selectedParticlesZ along local z.
	/// originalPosition records where the piece stands at this call.
	/// </summary>
	public void Initialize(int pId, HiddenScenesGameLogic g)
	{
		pieceId = pId;

		model = g;

		//set up particles
		
		selectedParticles =  Instantiate(model.particlesSelected, transform.position, transform.rotation);
		selectedParticles.Stop();
		selectedParticles.gameObject.SetActive(false);
		selectedParticles.transform.SetParent(transform);
		selectedParticles.transform.localPosition = new Vector3(0,0,model.selectedParticlesZ);
		selectedParticles.transform.localScale = new Vector3(model.selectedParticleScale, model.selectedParticleScale, model.selectedParticleScale);

		originalPosition = transform.position;
	}

	public void SetSelected(bool selected)
	{
		if (selected)
		{
			
			selectedParticles.gameObject.SetActive(true);
			selectedParticles.Play();
		}
		else
		{
			selectedParticles.Stop();
			selectedParticles.gameObject.SetActive(false);	
		}
	}
	public void FlipPiece()
	{
		flipped = !flipped;

		// Turning on goes +180 degrees and turning off goes -180, so the piece turns back the way
		// it came. rotateCurrent counts from 0 for this turn only.
		rotateCurrent = 0f;
		rotateStartTime = Time.time;
		if (flipped)
			rotateTarget = 180f;
		else
			rotateTarget = -180f;

		//hide particles during transition
		selectedParticles.gameObject.SetActive(false);
		flipping = true;
	}

	public void ForceRotatePiece(int r)
	{
		targetRotationIndex = r;
		rotateCurrent = 0f;
		rotateStartTime = Time.time;
		// Integer division, so maxRotations must be positive. With 4 steps, r = 3 targets 270
		// degrees from the current pose. With r = 0 the move completes on the next frame without
		// turning.
		int rotateAmount = 360/maxRotations;
		rotateTarget = (rotateAmount * targetRotationIndex);

		//hide particles during transition
		selectedParticles.gameObject.SetActive(false);
		rotating = true;
	}

	public void RotatePiece()
	{
		int rotateAmount = 360/maxRotations;
		// From index 0 with maxRotations 4, repeated calls step to -1, -2, -3 and -4 (targets -90
		// to -360 degrees), and completion wraps -4 back to 0. Indices at or above half the step
		// count, which ForceRotatePiece can set, step upward instead.
		if (currentRotationIndex < maxRotations/2)
		{
			targetRotationIndex = currentRotationIndex - 1;
		}
		else
		{
			targetRotationIndex = currentRotationIndex + 1;
		}
		rotateCurrent = currentRotationIndex * rotateAmount;
		rotateStartTime = Time.time;
		rotateTarget =(rotateAmount * targetRotationIndex);

		//hide particles during transition
		selectedParticles.gameObject.SetActive(false);
		rotating = true;
	}

	void Update()
	{		
		if (flipping)
		{
			float turnAmount;
			bool rotationComplete = false;
			if (rotateTarget > 0)
			{
				// At 720 degrees per second a 180-degree flip takes about a quarter second.
				turnAmount = 720 * Time.deltaTime;
				if (rotateCurrent + turnAmount > rotateTarget)
				{	
					turnAmount = rotateTarget - rotateCurrent;
					rotationComplete = true;
				}
				
			}
			else
			{
				turnAmount = -720 * Time.deltaTime;
				if (rotateCurrent + turnAmount < rotateTarget)
				{	
					turnAmount = rotateTarget - rotateCurrent;
					rotationComplete = true;
				}
			}
			rotateCurrent += turnAmount;

			//perform turn
			transform.RotateAround(transform.position, new Vector3(0,1,0), turnAmount);

			
			if (rotationComplete)
			{
				//flip particle system to other side
				selectedParticles.transform.localPosition = new Vector3(0,0,-1*selectedParticles.transform.localPosition.z);
				selectedParticles.gameObject.SetActive(true);//show particles again
				model.FlipComplete(this);
				flipping = false;
			}
		}
		if (rotating)
		{
			float turnAmount;
			bool rotationComplete = false;
			if (rotateTarget > 0)
			{
				turnAmount = 360 * Time.deltaTime;
				if (rotateCurrent + turnAmount > rotateTarget)
				{	
					turnAmount = rotateTarget - rotateCurrent;
					rotationComplete = true;
				}
				
			}
			else
			{
				turnAmount = -360 * Time.deltaTime;
				if (rotateCurrent + turnAmount < rotateTarget)
				{	
					turnAmount = rotateTarget - rotateCurrent;
					rotationComplete = true;
				}
			}
			rotateCurrent += turnAmount;

			transform.RotateAround(transform.position, new Vector3(0,0,1), turnAmount);

			if (rotationComplete)
			{
				//reset the position to be more congruent
				currentRotationIndex = targetRotationIndex;
				// A full turn in either direction equals no turn, so the index resets to 0 and
				// stays within one revolution.
				if (Mathf.Abs(currentRotationIndex) == maxRotations)
				{
					currentRotationIndex = 0;
					targetRotationIndex = 0;
				}
				selectedParticles.gameObject.SetActive(true);//show particles again
				model.FlipComplete(this);
				rotating = false;
			}
		}

	}
	
}
