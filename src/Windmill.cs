/*
 * Turns SpinTarget in alternating idle and spinning phases of random length. While spinning, the
 * speed eases toward a random target at AccelRate, and while idle it eases back to zero at
 * DecelRate. Sound follows the speed: above MinSpeedForLoopSound a single loop plays, and below it
 * a creak plays after each DegreesTurnedForCreak degrees turned.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Rotates an object around an axis
/// </summary>
public class Windmill : MonoBehaviour
{
	[SoundGroup]
	public string CreakSound;

	[SoundGroup]
	public string SpinLoopSound;

	public Vector3 SpinAxis = new Vector3(1f, 0f, 0f);

	public float MinSpinAngleSpeed = 50f;	// degrees/sec
	public float MaxSpinAngleSpeed = 100f;	// degrees/sec
	public float MinDelay = 5f;				// seconds
	public float MaxDelay = 20f;			// seconds
	public float MinSpinDuration = 3f;		// seconds
	public float MaxSpinDuration = 10f;		// seconds
	public float AccelRate = 50f;			// degrees/sec^2
	public float DecelRate = 30f;			// degrees/sec^2

	public Transform SpinTarget;			// Transform to actually rotate

	/// <summary>
	/// Starts false, so the first phase is always a delay.
	/// </summary>
	private bool _isSpinning;
	private float _timeInSpinPhase;
	private float _spinPhaseDuration;
	private float _spinSpeed;
	private float _spinSpeedTarget;

	public float DegreesTurnedForCreak = 180f; // plays the noise once for every half a revolution.
	public float MinSpeedForLoopSound = 90f; // above this speed, it transforms the sound to a loop, and doesn't play the creak

	private float _degreesSinceLastSound = 0;

	private SoundGroupVariation _loopSound;

	private void OnEnable()
	{
		// Re-enabling picks a new length for the current phase but keeps the time already spent in
		// it.
		CalculateSpinPhaseDuration();
	}

	void OnDestroy()
	{
		// Stops a playing loop so it does not go on after the windmill is gone.
		if(_loopSound != null && _loopSound.IsPlaying)
		{
			_loopSound.Stop(false);
			_loopSound = null;
		}
	}

	private void CalculateSpinPhaseDuration()
	{
		_spinPhaseDuration = _isSpinning ? Random.Range(MinSpinDuration, MaxSpinDuration) : Random.Range(MinDelay, MaxDelay);
	}

	private void Update()
	{
		_timeInSpinPhase += Time.deltaTime;

		if(_timeInSpinPhase > _spinPhaseDuration)
		{
			// change phases
			_isSpinning = !_isSpinning;
			_timeInSpinPhase = 0f;
			CalculateSpinPhaseDuration();

			if(_isSpinning)
			{
				// A new target is drawn only when a spin starts. When an idle phase starts, the
				// speed decays, so at 80 deg/s with DecelRate 30 the target keeps turning for
				// about 2.7 s into the delay.
				_spinSpeedTarget = Random.Range(MinSpinAngleSpeed, MaxSpinAngleSpeed);
			}
		}

		if(_isSpinning)
		{
			// With AccelRate 50 and a target of 80, the speed reaches the target after 1.6 s. A
			// shorter spin phase never reaches it.
			_spinSpeed = Mathf.MoveTowards(_spinSpeed, _spinSpeedTarget, AccelRate * Time.deltaTime);
		}
		else
		{
			_spinSpeed = Mathf.MoveTowards(_spinSpeed, 0, DecelRate * Time.deltaTime);
		}

		// Runs every frame, even while idle, so the slowdown is visible. For example, axis (1,0,0)
		// at 60 deg/s with a frame time of 0.02 s turns 1.2 degrees about X.
		SpinTarget.localRotation *= Quaternion.Euler(SpinAxis * _spinSpeed * Time.deltaTime);

		_degreesSinceLastSound += _spinSpeed * Time.deltaTime;

		if(_spinSpeed > MinSpeedForLoopSound)
		{
			// play creak loop
			_degreesSinceLastSound = 0;
			if (!string.IsNullOrEmpty(SpinLoopSound))
			{
				// A new loop starts only when none is playing, so each windmill plays at most one.
				if(_loopSound == null || !_loopSound.IsPlaying)
				{
					PlaySoundResult result = MasterAudio.PlaySound3DAtTransform(SpinLoopSound, transform);
					_loopSound = result.ActingVariation;
				}
			}

		}
		else
		{
			if(_loopSound != null && _loopSound.IsPlaying)
			{
				_loopSound.Stop(false);
				_loopSound = null;
			}

			// play periodic creak
			if (_degreesSinceLastSound > DegreesTurnedForCreak)
			{
				// With 180 degrees at 60 deg/s, this fires about every 3 s.
				MasterAudio.PlaySound3DAndForget(CreakSound, transform);
				_degreesSinceLastSound = 0;
			}
		}
	}
}
