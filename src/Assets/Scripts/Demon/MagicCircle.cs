/*
 * Plays a summoning effect. StartMagicCircleShow shrinks the circle and both streams to zero,
 * activates the object and starts a Job that runs ShowMagicCircle. That coroutine sets targets and
 * flags in two animation slots, and Update eases each slot's transform toward them every frame. It
 * grows the circle, then drops and enlarges both streams, moves the root to this object's
 * position, sets the Demon idle, reparents this object to the root and deactivates it. Pause
 * events from GameplayManager freeze Update and pause or resume the Job.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagicCircle : MonoBehaviour
{
    Transform _myRoot;
    Transform _myTransform;
    Transform _magicCircle;
    Transform _magicStream1;
    Transform _magicStream2;
    /// <summary>
    /// These form two animation slots. Each holds a transform with a target scale and position, and
    /// the scale and move flags decide which easing Update applies to it.
    /// </summary>
    Transform _objectToBeScaled1;
    Transform _objectToBeScaled2;
    Vector3 _targetScale1;
    Vector3 _targetScale2;
    Vector3 _targetPos1;
    Vector3 _targetPos2;
    bool _scale1;
    bool _scale2;
    bool _move1;
    bool _move2;

    Job _showMagicCircleJob;

    Demon _demonScript;

    bool ENABLED { get; set; }

    void OnEnable()
    {
        GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
    }

    void OnDisable()
    {
        GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
    }

    /// <summary>
    /// Before StartMagicCircleShow creates the job, only the ENABLED flag changes. After that,
    /// pausing pauses a running job and resuming unpauses only a paused one.
    /// </summary>
    void HandleOnPauseGameChanged(bool val)
    {
        ENABLED = !val;

        if (_showMagicCircleJob == null)
            return;

        if (val)
        {
            if (_showMagicCircleJob.running)
                _showMagicCircleJob.pause();
        }
        else
        {
            if (_showMagicCircleJob.paused)
                _showMagicCircleJob.unPause();
        }
    }

    // Use this for initialization
    void Start()
    {
        _myTransform = transform;
        _myRoot = _myTransform.root;

        _magicCircle = _myTransform.FindChild("MagicCircle");
        _magicStream1 = _myTransform.FindChild("MagicStream1");
        _magicStream2 = _myTransform.FindChild("MagicStream2");

        _demonScript = _myRoot.GetComponent<Demon>();

        ENABLED = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(ENABLED == false)
            return;
        
        if (_scale1)
            _objectToBeScaled1.localScale = Vector3.Lerp(_objectToBeScaled1.localScale, _targetScale1, 8.0f * Time.deltaTime);

        if (_move1)
            _objectToBeScaled1.localPosition = Vector3.Lerp(_objectToBeScaled1.localPosition, _targetPos1, 6.0f * Time.deltaTime);

        if (_scale2)
            _objectToBeScaled2.localScale = Vector3.Lerp(_objectToBeScaled2.localScale, _targetScale2, 6.0f * Time.deltaTime);

        if (_move2)
            _objectToBeScaled2.localPosition = Vector3.Lerp(_objectToBeScaled2.localPosition, _targetPos2, 6.0f * Time.deltaTime);
    }

    public void StartMagicCircleShow()
    {
        _scale1 = false;
        _scale2 = false;
        _move1 = false;
        _move2 = false;

        _magicCircle.localScale = Vector3.zero;
        _magicStream1.localScale = Vector3.zero;
        // The streams start at the circle's position, so their later 2.8-unit drop is measured
        // from the circle.
        _magicStream1.localPosition = _magicCircle.localPosition;
        _magicStream2.localScale = Vector3.zero;
        _magicStream2.localPosition = _magicCircle.localPosition;

        gameObject.SetActiveRecursively(true);

        _showMagicCircleJob = Job.make(ShowMagicCircle(), true);
        _showMagicCircleJob.jobComplete += (bool wasKilled) => {
        };
    }

    IEnumerator ShowMagicCircle()
    {
        _objectToBeScaled1 = _magicCircle;
        _targetScale1 = new Vector3(1.0f, 1.0f, 1.0f);
        _scale1 = true;
        _scale2 = false;
        yield return new WaitForSeconds(0.2f);

        _objectToBeScaled1 = _magicStream1;
        _targetScale1 = new Vector3(6.0f, 6.0f, 6.0f);
        _scale1 = true;
        // The target is read from the stream's current position at this step and lies 2.8 units
        // lower on y.
        _targetPos1 = new Vector3(_objectToBeScaled1.localPosition.x, _objectToBeScaled1.localPosition.y - 2.8f, _objectToBeScaled1.localPosition.z);
        _move1 = true;

        yield return new WaitForSeconds(0.01f);

        _objectToBeScaled2 = _magicStream2;
        _targetScale2 = new Vector3(5.7f, 5.7f, 5.7f);
        _scale2 = true;
        _targetPos2 = new Vector3(_objectToBeScaled2.localPosition.x, _objectToBeScaled2.localPosition.y - 2.8f, _objectToBeScaled2.localPosition.z);
        _move2 = true;

        yield return new WaitForSeconds(0.1f);

        // Moves the root to this object's world position.
        _myRoot.position = _myTransform.position;

        yield return new WaitForSeconds(0.1f);

        _demonScript.SetIdle();

        yield return new WaitForSeconds(1.0f);

        _myTransform.parent = _myRoot;
        _showMagicCircleJob.kill();
        gameObject.SetActiveRecursively(false);
    }
}
