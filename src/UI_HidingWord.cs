/*
 * A word creature that lives on a UI canvas but moves with a Rigidbody2D. A shake goes through
 * AddEarthQuakeForceAndTorque to OnDeviceShook, which makes the body dynamic and knocks it with a
 * random impulse. Once the word is grounded and slow, FixedUpdate turns it upright and calls
 * MoveBackToHidingPlace, which moves it kinematically to HideAndRevealSpots.hidingSpot. Every move
 * coroutine starts through StartMyMoveCoroutine, so StopAutomaticMoving can cancel the whole chain
 * when the word is touched, dragged or shaken. A tap cycles through the forms in
 * hsWord.wordset[0].forms, and subclasses supply the sprites and animation triggers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class UI_HidingWord : UI_Word
, IBeginDragHandler
, IDragHandler
, IEndDragHandler
, IPointerClickHandler
, IPointerDownHandler
, IPointerUpHandler {

    /// <summary>
    /// Collisions use this tag to tell another hiding word apart from the ground.
    /// </summary>
    public const string TAG_HIDING_WORD = "HidingWord";
    public static string TAG_GROUND = "Ground";

    public bool isDraggable = true;
    public bool isActive = true;

    public bool isgrounded;
    public bool isMoving;
    /// <summary>
    /// This flag is true from the moment a return trip starts until it arrives. It keeps
    /// FixedUpdate from starting a second trip, and OnDeviceShook clears it.
    /// </summary>
    public bool isMovingBackToHidingPlace = false;
    public bool isDroppedInBlank = false;

    public Rigidbody2D rigidBody2D;

    /// <summary>
    /// Each listener is set through its SetListener_ method. A null listener means no one is
    /// notified.
    /// </summary>
    protected WordOnPointerDownListener listener_OnPointerDown;
    protected WordOnPointerUpListener listener_OnPointerUp;
    protected WordOnClickListener listener_OnClick;
    protected WordOnBeginDragListener listener_OnBeginDrag;
    protected WordOnDragListener listener_OnDrag;
    protected WordOnEndDragListener listener_OnEndDrag;

    public CanvasGroup myCanvasGroup;

    public bool isFlyingAnimal = false;

    public bool hasDroppedCorrectly;

    private Transform originalParent;
    private Vector3 initialPos;
    private int siblingIndex;
    public Transform parent;
    public Animator myAnimator;

	/// <summary>
	/// Pointer down captures the current scale here before shrinking the word, and pointer up
	/// restores it.
	/// </summary>
	private Vector3 initialScale = new Vector3(1f, 1f, 1f);

	/// <summary>
	/// This list holds every coroutine started through StartMyMoveCoroutine, including the nested
	/// tween, so one StopAutomaticMoving call cancels a trip at any stage.
	/// </summary>
	private List<Coroutine> coroutines_MoveBackToHidingPlace = new List<Coroutine> ();

	// speed to travel from destination to where they used to hide
	public float hidingSpeed = 5f;

	/// <summary>
	/// This is assigned through the HideAndRevealSpots property. Its hidingSpot must be set before
	/// any return trip starts.
	/// </summary>
	private HideAndRevealSpots _hideAndRevealSpots;
	private bool _isExposed;

	public HideAndSeekWord hsWord;

	[HideInInspector] public HideAndSeekManager hideAndSeekManager;

	/// <summary>
	/// This is the position, in the enumeration order of forms, of the form the next cycle will
	/// show.
	/// </summary>
	private int wordFormIndex;

	/// <summary>
	/// The sentence is kept so GetDisplayName can shape each form for this sentence when the form
	/// changes.
	/// </summary>
	private string sentence = string.Empty;

	[SerializeField] private GameObject speechBubbleGo;
	[SerializeField] private GameObject shadowGO;

    /// <summary>
    /// retrieve the background raw image from the part of speech resource list
    /// </summary>
    public abstract Sprite GetPartOfSpeechBGImageSprite(string _wordForm);

	//--------------------------------------------------------------------------------------------//
	// PHYSICS
	//--------------------------------------------------------------------------------------------//

	private float RotationSpeed { get { return hideAndSeekManager.rotationSpeed; } }
	/// <summary>
	/// These values are read from the manager on every access, so hideAndSeekManager must be
	/// assigned before physics steps run.
	/// </summary>
	private float VelocityThreshold { get { return hideAndSeekManager.velocityThreshold; } }
	private float PushBackForce { get { return hideAndSeekManager.pushBackForce; } }

	private void FixedUpdate() {
		// Settling runs only while the word rests on the ground and is not already heading home.
		if (isgrounded && !isMovingBackToHidingPlace) {

			// lerp back to zero values
			if (rigidBody2D.velocity.magnitude < VelocityThreshold) {

				// lerping the angle with a timer normally, can restrict to a portion of the 360, here 0-1 to always rotate to a angle going forward
				rigidBody2D.velocity = new Vector2 (0, 0);
				rigidBody2D.angularVelocity = 0f;
				// The rotation branch either eases the angle toward 0 with MoveRotation or, in the
				// settled case, starts the walk home. SmoothStep clamps RotationSpeed to 0..1; a
				// value of 0.5 gives 0.5, which halves the remaining angle each step. The angle is
				// read in degrees, from -180 to 180.
				float angle = Mathf.Repeat (transform.localEulerAngles.z + 180f, 360f) - 180f;
				if (-5 > angle || angle > 5) {

					rigidBody2D.MoveRotation (Mathf.LerpAngle (rigidBody2D.rotation, 0, Mathf.SmoothStep (0f, 1f, RotationSpeed)));

				} else if (-5 <= angle && angle <= 5 && !isMovingBackToHidingPlace) {

					// Rotation is frozen at 0 so the kinematic walk starts upright.
					// MoveBackToHidingPlace sets isMovingBackToHidingPlace, so this branch does
					// not fire again on the next step.
					rigidBody2D.freezeRotation = true;
					rigidBody2D.rotation = 0f;

					// A non-scurrying trip waits 2–5 s before moving. The prompt is checked now
					// and again on arrival.
					MoveBackToHidingPlace (false, () => {
						hideAndSeekManager.CheckToShowPrompt ();
					});

					// disable walls with colliders
					hideAndSeekManager.DisableAllWallColliders ();

					EnableSpeechBubble ();
					EnableShadow ();

					hideAndSeekManager.CheckToShowPrompt ();
				}
			}
		}
	}

	private void OnCollisionEnter2D(Collision2D theCollision) {
		if (!isgrounded) {
			// Only the first ground contact after being airborne marks the word grounded and sends
			// the queued shake event.
			if (theCollision.gameObject.tag.Equals (TAG_GROUND)) {

				isgrounded = true;
				FSEventManager.Instance.SendEventIfExistInqueue ("Device Shaked");
			}
		} else {
			if (theCollision.gameObject.tag.Equals(TAG_HIDING_WORD)){
				var word = theCollision.transform.GetComponent<UI_HidingWord>();
				// When a grounded word is hit by another hiding word, the airborne one gets
				// knocked. If both are grounded, this word relaunches itself, so settled words
				// bumping into each other scatter again.
				if (!word.isgrounded){
                    Debug.Log("ADDING FORCE TO OTHER WORD =" + word.name);
					word.AddEarthQuakeForceAndTorque();
				}else{
                    Debug.Log("ADDING FORCE TO MYSELF =" + gameObject.name);
					this.AddEarthQuakeForceAndTorque();
				}
			}
		}
	}

	private void OnCollisionStay2D(Collision2D theCollision) {
	}

	private void OnCollisionExit2D(Collision2D theCollision) {
		if (isgrounded) {
			// Leaving the ground clears the flag, so settling waits for the next landing.
			if (theCollision.gameObject.tag.Equals (TAG_GROUND)) {
				isgrounded = false;
			}
		}
	}

	public HideAndRevealSpots HideAndRevealSpots {
		get {
			return this._hideAndRevealSpots;
		}
		set {
			this._hideAndRevealSpots = value;
		}
	}

	public bool IsExposed {
		get {
			return this._isExposed;
		}
		set {
			this._isExposed = value;
		}
	}

	/// <summary>
	/// References are looked up only when none is assigned in the inspector.
	/// </summary>
	public override void AwakeCall() {

		// CanvasGroup

		if (myCanvasGroup == null) {
			myCanvasGroup = transform.GetComponent<CanvasGroup>();
		}

		// colliders

		if (rigidBody2D == null) {
			rigidBody2D = transform.GetComponentInChildren<Rigidbody2D>();
		}
	}

    public override void StartCall(){}

	public void SetRealParent(Transform _parent, bool _worldPositionStays) {
	}

	/// <summary>
	/// The word and sentence are stored before the three-argument SetUI runs, so later form changes
	/// use them.
	/// </summary>
	public void SetUI (HideAndSeekWord _hsWord, string _bookcode, string _sentence, bool showSpeechBubble) {
		hsWord = _hsWord;
		sentence = _sentence;

		SetUI (hsWord, _bookcode, _sentence);

		if (showSpeechBubble) {
			EnableSpeechBubble ();
		} else {
			DisableSpeechBubble ();
		}
	}

	public void EnableSpeechBubble ()
	{
		// The activeSelf guard makes the sound play only on a real state change. Repeated calls
		// are silent and do nothing.
		if (!speechBubbleGo.gameObject.activeSelf) {

			AudioManager.instance.PlaySFX_Hns_Word_SpeechBubbleAppear ();
			speechBubbleGo.SetActive (true);	
		}
	}

	public void DisableSpeechBubble ()
	{
		if (speechBubbleGo.gameObject.activeSelf) {

			AudioManager.instance.PlaySFX_Hns_Word_SpeechBubbleDisappear ();
			speechBubbleGo.SetActive (false);	
		}
	}

	public void EnableShadow ()
	{
		shadowGO.SetActive (true);
	}

	public void DisableShadow ()
	{
		shadowGO.SetActive (false);
	}

	public void AddEarthQuakeForceAndTorque() {
        if (GameSupportManagers.instance.currentGamesManager != null)
        {
            // The force and torque ranges come from the current games manager. Nothing happens
            // when there is no manager or when it is not a HideAndSeekManager.
            var hideAndSeekManager = GameSupportManagers.instance.currentGamesManager as HideAndSeekManager;
            if (hideAndSeekManager != null)
            {
                AddEarthQuakeForceAndTorque(hideAndSeekManager.forceMin, hideAndSeekManager.forceMax, hideAndSeekManager.torqueMin, hideAndSeekManager.torqueMax);
            }
        }
    }

	public void AddEarthQuakeForceAndTorque(float forceMin, float forceMax, float torqueMin, float torqueMax) {

		// The push points from the word toward (0, 700). For a word at (0, 100) the difference is
		// (0, −600), so the direction becomes (0, 1), which is straight up.
		Vector2 distance = (Vector2)transform.position - new Vector2(0f, 700f);
		Vector2 direction = -distance.normalized;

		// force amounts for this object
		Vector2 force = direction * Random.Range(forceMin, forceMax);
		float torque = Random.Range(torqueMin, torqueMax);

		// Apply Force
		OnDeviceShook (torque, force);
	}

	public void OnDeviceShook (float torque, Vector2 force) {
		// The return flag is cleared first so FixedUpdate can settle the word again after it
		// lands. Coroutines are stopped before the body becomes dynamic so that no tween keeps
		// setting its position.
		isMovingBackToHidingPlace = false;

		SetTrigger_Idle ();

		DisableSpeechBubble ();
		DisableShadow ();

		StopAutomaticMoving ();

		// Rotation was frozen when the word settled, and it must be free for the torque to spin
		// it.
		rigidBody2D.freezeRotation = false;
		rigidBody2D.bodyType = RigidbodyType2D.Dynamic;
		rigidBody2D.AddTorque(torque, ForceMode2D.Impulse);
		rigidBody2D.AddForce(force, ForceMode2D.Impulse);

	}

	//--------------------------------------------------------------------------------------------//
	// MOVE BACK TO HIDING PLACE
	//--------------------------------------------------------------------------------------------//

	public void MoveBackToHidingPlace (bool isScurrying, System.Action onMove_Complete) {
	  	// A return trip marks the word as exposed and hit-testable again. It also cancels any
	  	// earlier trip, so only one runs at a time.
	  	isDroppedInBlank = false;

        isMovingBackToHidingPlace = true;

		myCanvasGroup.blocksRaycasts = true;

        IsExposed = true;

		// Start Coroutine

		StopAutomaticMoving ();
		StartMyMoveCoroutine(MoveBackToHidingPlace_Async (isScurrying, onMove_Complete));
	}

	private IEnumerator MoveBackToHidingPlace_Async(bool isScurrying, System.Action onMove_Complete) {

		float _speed = hidingSpeed;
		// Scurrying skips the random wait and moves at 1000 instead of hidingSpeed. A 300-unit
		// trip then takes 0.3 s instead of 60 s.
		if (isScurrying) {
			_speed = 1000f;
			AudioManager.instance.PlaySFX_Hns_Word_ScurryToHide ();
		} else {
			yield return new WaitForSeconds (UnityEngine.Random.Range (2f, 5f));
		}

		// The inner tween is registered as well, so StopAutomaticMoving cancels it even after this
		// outer coroutine has handed over.
		yield return StartMyMoveCoroutine(MoveToPosition_Async(_speed, _hideAndRevealSpots.hidingSpot.position, onMove_Complete));
		
	}

	public IEnumerator MoveToPosition_Async(float _speed, Vector3 _position, System.Action onMove_Complete) {

		isMoving = true;

		// The body is made upright and, after the frame ends, switched to kinematic. From then on
		// only the tween moves it, and gravity and collisions no longer push it.
		rigidBody2D.rotation = 0f;

		yield return new WaitForEndOfFrame ();

		rigidBody2D.bodyType = RigidbodyType2D.Kinematic;

		// Only the sign of direction.x matters to the subclasses' OnMoveBegin, which uses it to
		// choose the walk animation.
		Vector2 direction = (_position - transform.position).normalized;
		OnMoveBegin (direction);

		float distance = Vector2.Distance (transform.position, _position);

		float time = distance / _speed;

		Debug.Log("MOVE DISTANCE : " + distance + ", MOVE TIME :" + time);

		Coroutine c = null;

		// The target keeps the current z, so the tween moves only x and y.
		Vector3 _toPosition = new Vector3 (_position.x, _position.y, transform.position.z);

		if (isFlyingAnimal) {
			c = StartMyMoveCoroutine(GameSupportManagers.instance.bezierUtils.SmoothMove_Bezier (transform, transform.position, _toPosition, 500, time));
		} else {
			c = StartMyMoveCoroutine(GameSupportManagers.instance.bezierUtils.SmoothMove (transform, transform.position, _toPosition, time));
		}

        yield return c;

		// On arrival the word counts as hidden again. The callback runs before OnMoveEnd sets the
		// end animation.
		isMoving = false;
		isMovingBackToHidingPlace = false;

		IsExposed = false;

		DisableSpeechBubble ();

		StopAutomaticMoving ();

		// callback
		if(onMove_Complete != null){
			onMove_Complete();
		}

		OnMoveEnd();
	}

	//--------------------------------------------------------------------------------------------//
	// MYCOROUTINES
	//--------------------------------------------------------------------------------------------//

	private Coroutine StartMyMoveCoroutine(IEnumerator routine){
		var coroutine = StartCoroutine (routine);
		coroutines_MoveBackToHidingPlace.Add (coroutine);
		return coroutine;
	}

	public void StopAutomaticMoving() {
		// Coroutines are stopped in the order they started. Finished ones are removed the same
		// way, so the list is always empty afterward.
		while (coroutines_MoveBackToHidingPlace.Count > 0) {
			var coroutine = coroutines_MoveBackToHidingPlace [0];
			coroutines_MoveBackToHidingPlace.RemoveAt (0);
			StopCoroutine (coroutine);
		}
		coroutines_MoveBackToHidingPlace.Clear ();
	}

	public abstract void OnMoveBegin(Vector2 direction);

	public abstract void OnMoveEnd ();

	/// <summary>
	/// Subclasses can override the animation that is shown when a touch interrupts movement.
	/// </summary>
	public virtual void StopMovingAnimation ()
	{
		SetTrigger_Idle ();
	}

	//--------------------------------------------------------------------------------------------//
	// WORD
	//--------------------------------------------------------------------------------------------//

	public void SetWordForm() {

		// The form whose value matches wordName, ignoring case, supplies the sprite and the text.
		// wordFormIndex is set one past that position. With forms {SING: cat, PLR: cats} and
		// wordName "cats", the index is 1 and wordFormIndex becomes 2, which the next cycle wraps
		// to 0. With no match, the text and sprite stay unchanged and the index wraps the same
		// way.
		int index = 0;

		foreach (KeyValuePair<string, string> entry in hsWord.wordset[0].forms) 
		{
			if (entry.Value.ToLower().Equals(hsWord.wordName.ToLower())){
				string form = entry.Key;
				string word = entry.Value;

				bgImage.sprite = GetPartOfSpeechBGImageSprite (form);
				wordNameText.text = GetDisplayName (sentence, word);
				break;
			}
			index++;
		}

		wordFormIndex = index + 1;
	}

	private int GetRandomWordFormIndex ()
	{
		// Flooring a value in 0.9..Count−0.1 gives 0..Count−1. With 4 forms the range 0.9–3.9
		// yields 0, 1, 2 or 3.
		return Mathf.FloorToInt (UnityEngine.Random.Range (0.9f, hsWord.wordset [0].forms.Count - 0.1f));
	}

	public void CycleToNextWordForm (bool speak, int _index = -1) {

		// −1 means continue from the stored position. Any other value jumps to that position.
		if (_index != -1) {
			wordFormIndex = _index;
		}

		// An index at or past the end wraps to the first form. With 3 forms and an index of 3,
		// form 0 is shown.
		if (wordFormIndex >= hsWord.wordset [0].forms.Count) {
			wordFormIndex = 0;
		}
			
		AudioManager.instance.PlaySFX_Hns_Word_ChangeForm ();

		string form = string.Empty;
		string word = string.Empty;
		int counter = 0;
		// The position is counted in the same enumeration order that SetWordForm uses, so the two
		// methods agree on which form is next.
		foreach (KeyValuePair<string, string> entry in hsWord.wordset[0].forms){
			if (counter == wordFormIndex){
				form = entry.Key;
				word = entry.Value;
				break;
			}
			counter++;
		}

		wordNameText.text = GetDisplayName (sentence, word);
		// The index moves forward after showing, so the stored value always points at the form to
		// show next.
		wordFormIndex++;

		if (speak) {
			// Audio of Word
			StartCoroutine (AudioManager.instance.SpeakUsingTTS_Async (word, Settings.instance.targetLanguage));
		}

		bgImage.sprite = GetPartOfSpeechBGImageSprite (form);
	}

	public void ScaleDown() {
		// The scale is divided by 1.5, so a scale of 1 becomes about 0.667. ResetScale restores
		// the value captured on pointer down, not this division undone.
		transform.localScale /= 1.5f;
	}

	public void ResetScale() {
		transform.localScale = initialScale;
	}

	public virtual void SetTrigger_Idle () {
		if (myAnimator != null) {
			myAnimator.SetTrigger("Idle");
		} else {
			DebugExtension.LogError("Animator is Null for :" + gameObject.name);
		}
	}

	public abstract void SetTrigger_MoveRight ();

	public abstract void SetTrigger_MoveLeft ();

    //--------------------------------------------------------------------------------------------//
    // Drag Listener Functions
    //--------------------------------------------------------------------------------------------//

    public void SetListener_OnPointerDown(WordOnPointerDownListener listener){
        listener_OnPointerDown = listener;
    }

    public void SetListener_OnPointerUp(WordOnPointerUpListener listener){
        listener_OnPointerUp= listener;
    }

    public void SetListener_OnClick(WordOnClickListener listener) {
        listener_OnClick = listener;
    }

    public void SetListener_OnBeginDrag(WordOnBeginDragListener listener) {
        listener_OnBeginDrag = listener;
    }

    public void SetListener_OnDrag(WordOnDragListener listener) {
        listener_OnDrag = listener;
    }

    public void SetListener_OnEndDrag(WordOnEndDragListener listener) {
        listener_OnEndDrag = listener;
    }

    //--------------------------------------------------------------------------------------------//
    // Drag Functions
    //--------------------------------------------------------------------------------------------//

    public virtual void OnPointerDown(PointerEventData eventData) {
		
		// A touch freezes the word in place. The body becomes kinematic, and both the body and the
		// transform rotation are zeroed, so physics and the tilt stop while it is held.
		rigidBody2D.rotation = 0f;
		rigidBody2D.bodyType = RigidbodyType2D.Kinematic;

		Quaternion currentTargetRotation = transform.rotation;
		currentTargetRotation.eulerAngles = new Vector3(0f, 0f, 0f);
		transform.rotation = currentTargetRotation;

        initialScale = transform.localScale;
        ScaleDown();

		EnableSpeechBubble ();

		// The walk animation and any pending trip home are cancelled so the word stays under the
		// finger.
		StopMovingAnimation ();

		StopAutomaticMoving ();

        if (listener_OnPointerDown != null)
        {
            listener_OnPointerDown(this);
        }

        PromptManager.instance.CheckToShowPrompt(true);
    }

    public virtual void OnPointerUp(PointerEventData eventData) {
        // Unless the word landed in a blank, releasing a draggable word sends it home after the
        // random delay. A tap goes through here too, because pointer up fires before the click.
        ResetScale();

		IsExposed = true;

		if (!isDroppedInBlank) {

			if (_isExposed) {

				if (isDraggable) {

					MoveBackToHidingPlace (false, () => {
						hideAndSeekManager.CheckToShowPrompt ();
					});

				}
			}
		}
        
        if (listener_OnPointerUp != null)
        {
            listener_OnPointerUp(this);
        }
	}

    public virtual void OnPointerClick(PointerEventData eventData) {
        // A tap shows and speaks the next form before the click listener is notified.
        CycleToNextWordForm(true, -1);

        if (listener_OnClick != null)
        {
            listener_OnClick(this);
        }
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
		Debug.Log("OnBeginDrag : >> is draggable :" + isDraggable);

        if (isDraggable){
			AudioManager.instance.PlaySFX_Hns_Word_Dragging ();

			initialPos = gameObject.transform.localPosition;

            // With raycasts off, the drop target under the pointer receives the drop instead of
            // the dragged word.
            myCanvasGroup.blocksRaycasts = false;

            hasDroppedCorrectly = false;

            // The word is moved last among its siblings so it draws on top while dragged.
            transform.SetAsLastSibling();

            StopAutomaticMoving();

            if (listener_OnBeginDrag != null)
            {
                listener_OnBeginDrag(this);
            }

            FSEventManager.Instance.SendEvent("Word Begin Drag", new Dictionary<string, object>() { { "name", wordNameText.text } });
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (isDraggable)
        {
            var pos = new Vector2(0, 0);
            // The world point is stored in a Vector2, so z is dropped and the word's position gets
            // z = 0.
            pos = GameSupportManagers.instance.mainCamera.ScreenToWorldPoint(eventData.position);

            gameObject.transform.position = pos;

            if (listener_OnDrag != null)
            {
                listener_OnDrag(this);
            }
        }
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
		Debug.Log("OnEndDrag >> is draggable :" + isDraggable);

        if (isDraggable){
			// This stops the looping drag sound started in OnBeginDrag. Raycasts come back on so
			// the word can be touched again.
			AudioManager.instance.StopSFX_Loop ();

            myCanvasGroup.blocksRaycasts = true;

            if (listener_OnEndDrag != null)
            {
                listener_OnEndDrag(this);
            }

            FSEventManager.Instance.SendEvent("Word End Drag", new Dictionary<string, object>() { { "name", wordNameText.text } });
        }
    }
}
