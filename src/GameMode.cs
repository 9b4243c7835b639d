/*
 * Spins one or two physics-driven spinners from touch input, shows their speed and accumulated
 * revolutions, and keeps the best values in PlayerPrefs. OnEnable sets up, for the spinner index
 * taken from game.ui.chooseItem: record persistence, a per-frame readout, swipe, hold-to-brake and
 * drag-to-spin handling, light and sound toggles, and particle, trail and hiss effects driven by
 * angular velocity. Most subscriptions go into one CompositeDisposable that OnDisable clears; the
 * effect streams end through TakeUntilDisable instead. Start wires the fire button and hiss once,
 * outside that set, so they survive disable and enable cycles.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;

public class GameMode : MonoBehaviour
{
	public Game game;

	[Header("UI")]
	public Text speedText, rpmText, speedRText, rpmRText;
	public Button soundBtn, lightBtn, fireButton;

	[Header("Ресурсы Объекты")]
	public TouchPad touchPad;
	public List<Spiner> spinerList;
	public List<Spiner> spiner2List;
	public List<Sprite> btnSpriteList;
	public AudioSource fireHiss;

	[Header("Параметры Настройки")]
	public FloatReactiveProperty speed;
	public FloatReactiveProperty rmp;

	/// <summary>
	/// kSpeed turns angular velocity into the displayed speed, and kSwipe scales swipe distance per
	/// second into an impulse. timeCurrent and timeOld give each frame's elapsed time for the
	/// revolution count.
	/// </summary>
	public float kSpeed = 0.165f, kSwipe = 0.005f, timeCurrent, timeOld;
	public Rigidbody2D spinerRigid, spinerRigid2;
	public FloatReactiveProperty recordSpeed, recordRMP;

	BoolReactiveProperty fire = new BoolReactiveProperty(false);

	CompositeDisposable disposable;
	/// <summary>
	/// Index of the selected spinner, read once per enable and used for both spinerList and
	/// spiner2List.
	/// </summary>
	int num;

	void OnEnable ()
	{
		disposable = new CompositeDisposable();
		// Holds the 0.1 s brake checks started on press; clearing it on release cancels any that
		// are still pending.
		CompositeDisposable disUp = new CompositeDisposable();

		num = game.ui.chooseItem;
		spinerRigid2 = null;

		// Records are loaded before the subscriptions below, which receive the current value at
		// once, so the texts show the stored record immediately.
		recordSpeed.Value = PlayerPrefs.GetFloat("speed", 0);
		recordRMP.Value = PlayerPrefs.GetFloat("rmp", 0);

		recordSpeed.Subscribe(x => {
			PlayerPrefs.SetFloat("speed", x);
			speedRText.text = x.ToString("F0");
		}).AddTo(disposable);

		recordRMP.Subscribe(x => {
			PlayerPrefs.SetFloat("rmp", x);
			rpmRText.text = x.ToString("F0");
		}).AddTo(disposable);


		foreach (Spiner s in spinerList)
			s.gameObject.SetActive(false);	

		// Entries can be missing for spinners without a twin, hence the Unity null check.
		foreach (Spiner s in spiner2List)
			if (s)
				s.gameObject.SetActive(false);
		
		spinerRigid = spinerList[num].rigid;
		spinerRigid.gameObject.SetActive(true);
		if (game.ui.twoSpin(num)) {
			spinerRigid2 = spiner2List[num].rigid;
			spinerRigid2.gameObject.SetActive(true);
		}
		
		// Playback starts at pitch 0, and the per-frame update raises it with speed.
		spinerList[num].snd.pitch = 0;
		spinerList[num].snd.Play();
		if (game.ui.twoSpin(num)) {
			spiner2List[num].snd.pitch = 0;
			spiner2List[num].snd.Play();
		}
		

		// Over the first five 10 ms ticks, velocity and rotation are forced back to zero so no
		// leftover spin carries into the session.
		Observable.Interval(TimeSpan.FromSeconds(0.01f))
			.Take(5)
			.Subscribe(_ =>  {
				spinerRigid.angularVelocity = 0;
				spinerRigid.transform.localRotation = Quaternion.identity;
				if (game.ui.twoSpin(num)) {
					spinerRigid2.angularVelocity = 0;
					spinerRigid2.transform.localRotation = Quaternion.identity;
				}
			})
			.AddTo(disposable);

		Observable.EveryUpdate()
			.Subscribe(_ =>  {
				timeCurrent += Time.deltaTime;
				// Example: 1000 deg/s times 0.165 gives a speed of 165.
				speed.Value = Mathf.Abs(spinerRigid.angularVelocity) * kSpeed;
				// Pitch is speed/800 clamped to 0.1–3, so speed 165 gives about 0.21. Below speed
				// 5 the sound is silenced.
				spinerList[num].snd.pitch = Mathf.Clamp(speed.Value/800, 0.1f, 3);
				if (speed.Value < 5)
					spinerList[num].snd.pitch = 0;
				if (game.ui.twoSpin(num)) {
					spiner2List[num].snd.pitch = Mathf.Clamp((Mathf.Abs(spinerRigid2.angularVelocity) * kSpeed) / 800, 0.1f, 3);
					// The twin's pitch follows its own velocity, but its cut-off uses the first
					// spinner's speed.
					if (speed.Value < 5)
						spiner2List[num].snd.pitch = 0;
				}
				speedText.text = speed.Value.ToString("F0");
				// speed/(360·kSpeed) gives back revolutions per second. Example: 1000 deg/s over a
				// 0.02 s frame adds about 0.056, so rmp is a running total that OnDisable resets.
				rmp.Value += (timeCurrent - timeOld) * (speed.Value / (360f * kSpeed));
				rpmText.text = "" + Mathf.FloorToInt(rmp.Value);
				timeOld = timeCurrent;

				// Records only rise. Each rise is saved to PlayerPrefs through the subscriptions
				// above.
				if (speed.Value > recordSpeed.Value)
					recordSpeed.Value = speed.Value;

				if (rmp.Value > recordRMP.Value)
					recordRMP.Value = rmp.Value;
			})
			.AddTo(disposable);



		// расчет действия свайпа по тачпаду на воздействия на спинер
		touchPad.timeDrag.Skip(1).Subscribe(t =>  {
			// Only drags shorter than 0.7 s count as swipes. Impulse is distance/time·kSwipe times
			// the direction sign, clamped to ±30; for example, 300 units in 0.2 s gives 7.5.
			if (t < 0.7f) {

				// расчет1 воздействия
				float lVelocity = Mathf.Clamp(((touchPad.deltaV3.Value.magnitude / t ) * kSwipe ) * cheakDirection(touchPad.downPointV3.Value, touchPad.upPointV3.Value, Camera.main.WorldToScreenPoint(spinerRigid.transform.position)), -30, 30);

				// A push with the spin adds torque scaled by 1 − speed/2700, halving at speed
				// 1350. A push against it, or onto a still spinner, zeroes velocity first so the
				// direction flips at once.
				if ((lVelocity >= 0 && spinerRigid.angularVelocity > 0) || (lVelocity <= 0 && spinerRigid.angularVelocity < 0)) {
					spinerRigid.AddTorque(lVelocity * (1 - (speed.Value / 2700)), ForceMode2D.Impulse);
				}else{
					spinerRigid.angularVelocity = 0;
					spinerRigid.AddTorque(lVelocity, ForceMode2D.Impulse);
				}


				if (game.ui.twoSpin(num)) {
					// расчет2 воздействия
					lVelocity = Mathf.Clamp(((touchPad.deltaV3.Value.magnitude / t ) * kSwipe ) * cheakDirection(touchPad.downPointV3.Value, touchPad.upPointV3.Value, Camera.main.WorldToScreenPoint(spinerRigid2.transform.position)), -30, 30);

					if ((lVelocity >= 0 && spinerRigid2.angularVelocity > 0) || (lVelocity <= 0 && spinerRigid2.angularVelocity < 0)) {
						// The twin's damping uses the first spinner's speed.
						spinerRigid2.AddTorque(lVelocity * (1 - (speed.Value / 2700)), ForceMode2D.Impulse);
					}else{
						spinerRigid2.angularVelocity = 0;
						spinerRigid2.AddTorque(lVelocity, ForceMode2D.Impulse);
					}
				}
			}
		})
			.AddTo(disposable);


		// On each press, if after 100 ms the pointer is within 10 units of the press point or the
		// drag delta has not changed, both spinners stop, so a press-and-hold brakes.
		touchPad.downPointV3.Subscribe(v3 =>  {
			var oldPointPos = touchPad.deltaDragV3.Value;
			Observable.Timer(TimeSpan.FromSeconds(0.1f))
				.Subscribe(__ =>  {
				// Обработка случая ЕСЛИ поинтер завис на одном месте (меленько водил). останавлтваем
				if ((touchPad.pointV3.Value - v3).magnitude<10 || oldPointPos == touchPad.deltaDragV3.Value) {
					spinerRigid.angularVelocity = 0;
					if (game.ui.twoSpin(num))
						spinerRigid2.angularVelocity = 0;
				}
			})
				.AddTo(disUp); 
		})
			.AddTo(disposable);

		touchPad.upPointV3.Subscribe(_ =>  {
			disUp.Clear();
		})
			.AddTo(disposable);

		// Раскручиваем спинер ЕСЛИ тапанули на тачпаде
		var oldPointPosition = touchPad.pointV3.Value;
		// Once a drag has lasted 0.5 s, each frame adds an impulse clamped to ±2, but only while
		// |ω| < 500. A pointer that did not move since the last frame stops the spinner.
		// oldPointPosition is captured here and updated at the end of each frame.
		Observable.EveryUpdate()
			.Where(_ =>   touchPad.timeDeltaDrag >= 0.5f)
			.Subscribe(_ =>  {
				var lVelocity = Mathf.Clamp(touchPad.deltaV3.Value.magnitude * kSwipe * 0.1f * cheakDirection(oldPointPosition, touchPad.pointV3.Value, Camera.main.WorldToScreenPoint(spinerRigid.transform.position)), -2, 2);
				if (Mathf.Abs(spinerRigid.angularVelocity)<500)
					spinerRigid.AddTorque(lVelocity, ForceMode2D.Impulse);

				if (oldPointPosition == touchPad.pointV3.Value) {
					spinerRigid.angularVelocity = 0;
				}			
				
				if (game.ui.twoSpin(num)) {
					lVelocity = Mathf.Clamp(touchPad.deltaV3.Value.magnitude * kSwipe * 0.1f * cheakDirection(oldPointPosition, touchPad.pointV3.Value, Camera.main.WorldToScreenPoint(spinerRigid2.transform.position)), -2, 2);
					if (Mathf.Abs(spinerRigid2.angularVelocity)<500)
						spinerRigid2.AddTorque(lVelocity, ForceMode2D.Impulse);

					if (oldPointPosition == touchPad.pointV3.Value) {
						spinerRigid2.angularVelocity = 0;
					}	
				}

				oldPointPosition = touchPad.pointV3.Value;
			})
			.AddTo(disposable);

		// The light button is shown only when the selected spinner has LEDs.
		lightBtn.gameObject.SetActive(spinerList[num].ledList.Count > 0);

		lightBtn.OnClickAsObservable().Subscribe(_ =>  {
			Preferences.lightEnabled.Value = !Preferences.lightEnabled.Value;
		}).AddTo(disposable);

		soundBtn.OnClickAsObservable().Subscribe(_ =>  {
			Preferences.soundEnabled.Value = !Preferences.soundEnabled.Value;
		}).AddTo(disposable);


		Preferences.lightEnabled.Subscribe(b => {
			// Sprite indices: 2/3 for light off/on, 0/1 for sound, 4/5 for fire.
			lightBtn.image.sprite = btnSpriteList[b ? 3 : 2];
			foreach (GameObject g in spinerList[num].ledList) {
				g.SetActive(b);
			}
			if (game.ui.twoSpin(num))
				foreach (GameObject g in spiner2List[num].ledList)
					g.SetActive(b);
		}).AddTo(disposable);

		Preferences.soundEnabled.Subscribe(b => {
			soundBtn.image.sprite = btnSpriteList[b ? 1 : 0];

			// Sound is toggled through volume on every AudioSource in the scene except those named
			// "click".
			var audios = FindObjectsOfType<AudioSource>();
			foreach (AudioSource a in audios) {
				if (a.name != "click") {
					a.volume = b ? 1 : 0;
				}
			}
		}).AddTo(disposable);


		// Emits twice the selected spinner's z angle whenever it changes. Share lets every
		// subscriber use one poll.
		var spinnerZ = spinerList[num].GetComponent<RectTransform>().ObserveEveryValueChanged(srt => srt.localEulerAngles.z)
			.Select(z => Vector3.forward * z * 2)
			.Share();
		var angularVelocity = spinerList[num].GetComponent<Rigidbody2D>().ObserveEveryValueChanged(rb => rb.angularVelocity)
			.Select(Mathf.Abs)
			.Share();
		// Velocities of all objects tagged "Double" are merged into one stream of absolute values.
		var angularVelocity2 = GameObject.FindGameObjectsWithTag("Double").ToObservable()
			.SelectMany(go => go.GetComponent<Rigidbody2D>().ObserveEveryValueChanged(rb => rb.angularVelocity))
			.Select(Mathf.Abs)
			.Share();


		// Every RectTransform tagged "Spinner" copies the doubled angle.
		GameObject.FindGameObjectsWithTag("Spinner").ToObservable()
			.Select(go => go.GetComponent<RectTransform>())
			.SelectMany(rt => spinnerZ.Do(z => rt.localEulerAngles = z))
			.TakeUntilDisable(this)
			.Subscribe();

		// Replay buffers the found components so the size, rate, button and toggle pipelines all
		// see the same list. The Connect calls at the end start it once all are subscribed.
		var fires = GameObject.FindGameObjectsWithTag("Fire").ToObservable().Select(go => go.GetComponent<ParticleSystem>()).Replay();
		var fires2 = GameObject.FindGameObjectsWithTag("Fire2").ToObservable().Select(go => go.GetComponent<ParticleSystem>()).Replay();
		var trails = GameObject.FindGameObjectsWithTag("Trail").ToObservable().Select(go => go.GetComponent<TrailRenderer>()).Replay();

		// Start speed is ω/100 and drops to 0 below 1. Example: 350 deg/s gives a range of
		// 2.5–3.5.
		fires.Select(ps => ps.main)
			.SelectMany(m => angularVelocity
			            .Select(v => v / 100f)
			            .Select(s => s > 1.0f ? s : 0.0f)
			            .Do(s => m.startSpeed = s > 1.0f ? new ParticleSystem.MinMaxCurve(s - 1.0f, s) : new ParticleSystem.MinMaxCurve(0.0f)))
			.TakeUntilDisable(this)
			.Subscribe();

		fires2.Select(ps => ps.main)
			.SelectMany(m => angularVelocity2
			            .Select(v => v / 100f)
			            .Select(s => s > 1.0f ? s : 0.0f)
			            .Do(s => m.startSpeed = s > 1.0f ? new ParticleSystem.MinMaxCurve(s - 1.0f, s) : new ParticleSystem.MinMaxCurve(0.0f)))
			.TakeUntilDisable(this)
			.Subscribe();

		// Emission rate is ω/10 clamped to 0–100 and drops to 0 below 1. Example: 350 gives 35.
		fires.Select(ps => ps.emission)
			.SelectMany(em => angularVelocity
			            .Select(s => Mathf.Clamp(Mathf.Abs(s) / 10.0f, 0, 100))
			            .Select(s => s > 1.0f ? s : 0.0f)
			            .Do(s => em.rateOverTime = new ParticleSystem.MinMaxCurve(s)))
			.TakeUntilDisable(this)
			.Subscribe();

		fires2.Select(ps => ps.emission)
			.SelectMany(em => angularVelocity2
			            .Select(s => Mathf.Clamp(Mathf.Abs(s) / 10.0f, 0, 100))
			            .Select(s => s > 1.0f ? s : 0.0f)
			            .Do(s => em.rateOverTime = new ParticleSystem.MinMaxCurve(s)))
			.TakeUntilDisable(this)
			.Subscribe();


		// DefaultIfEmpty gives false when nothing is tagged "Fire", which hides the button.
		fires.Take(1).Select(_ => true).DefaultIfEmpty(false).Subscribe(hasFire => fireButton.gameObject.SetActive(hasFire));


		// Skip(1) ignores the current value on enable. Each later toggle plays or stops every fire
		// system.
		fire.Skip(1)
			.SelectMany(_ => fires.Concat(fires2))
			.TakeUntilDisable(this)
			.Subscribe(fp => {
			if (fire.Value)
				fp.Play();
			else
				fp.Stop();
		});

		// Trails get no Skip, so they match the fire state as soon as the object is enabled.
		fire.SelectMany(_ => trails)
			.TakeUntilDisable(this)
			.Subscribe(t => {
			if (fire.Value)
				t.enabled = true;
			else
				t.enabled = false;
		});

		// Example: hiss volume at 2500 deg/s is 2500/5000 = 0.5.
		angularVelocity
			.Select(v => Mathf.Clamp(v / 5000, 0, 1))
			.TakeUntilDisable(this)
			.Subscribe(v => fireHiss.volume = v);

		fires.Connect();
		fires2.Connect();
		trails.Connect();
	}



	/// <summary>
	/// Runs once, and these subscriptions are not in the cleared set.
	/// </summary>
	void Start ()
	{
		fireButton.OnClickAsObservable()
			.Subscribe(_ => fire.Value = !fire.Value);

		fire.Subscribe(isFire => fireButton.image.sprite = btnSpriteList[isFire ? 5 : 4]);

		// Hiss restarts on every enable because OnDisable stops audio.
		this.OnEnableAsObservable()
			.StartWith(Unit.Default)
			.Subscribe(_ => fireHiss.Play());

		// Hiss is audible only while both sound and fire are on.
		Preferences.soundEnabled.CombineLatest(fire, (s, f) => s && f)
			.Subscribe(hiss => fireHiss.mute = !hiss)
			.AddTo(this);
	}

	
	/// <summary>
	/// Subscriptions are cleared first so the resets below do not trigger pipelines that are being
	/// torn down.
	/// </summary>
	void OnDisable ()
	{
		disposable.Clear();
		spinerRigid.angularVelocity = 0;
		if (game.ui.twoSpin(num))
			spinerRigid2.angularVelocity = 0;
		rmp.Value = 0;

		var audios = FindObjectsOfType<AudioSource>();
		foreach (AudioSource a in audios) {
			if (a.name != "click") {
				a.Stop();
			}
		}
		fire.Value = false;
	}

	/// <summary>
	/// Applies a fixed impulse of 5 to the first spinner.
	/// </summary>
	public void testBtn ()
	{
		spinerRigid.AddTorque(5, ForceMode2D.Impulse);
	
	}

	/// <summary>
	/// Returns ±1 as the torque sign, positive for counter-clockwise motion around centr. It uses
	/// the dominant axis of the move n and which side of centr the start point p lies on. Example:
	/// starting above centre and moving right gives −1; starting right of centre and moving up
	/// gives +1. Equal components take the horizontal branch.
	/// </summary>
	float cheakDirection (Vector3 v3_1, Vector3 v3_2, Vector3 centr){
		Vector2 p = new Vector2(v3_1.x-centr.x, v3_1.y-centr.y);
		Vector2 g = new Vector2(v3_2.x-centr.x, v3_2.y-centr.y);
		Vector2 n = g - p;
		if (Mathf.Abs(n.x)>=Mathf.Abs(n.y)) {
			if (p.y > 0) {
				if (n.x > 0) {
					return -1;
				}else{
					return 1;
				}
			}else{
				if (n.x < 0) {
					return -1;
				}else{
					return 1;
				}
			}
		} else {
			if (p.x > 0) {
				if (n.y > 0) {
					return 1;
				}else{
					return -1;
				}
			}else{
				if (n.y < 0) {
					return 1;
				}else{
					return -1;
				}
			}
		}
	}

}
