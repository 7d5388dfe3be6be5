using UnityEngine;


public enum Gestures
{
    Tap, Slide, Swipe, Hold, Nothing, GestureFailed, hold     //enum variable wich contains all the gestures available.
}

/// <summary>
/// Lazily created plain-class singleton. Gestures only update while something calls DetectTouch
/// once per frame.
/// </summary>
public class TouchScript
{
    //Some fields for touch gestures.
    //First a singleton defination:
    static TouchScript _instance;
    Touch _touch;
    Gestures _gesture;
    float _movementX, _movementY, _time, _holdTime, _startTime, _prevPosX, _prevPosY, _deltaPosX, _deltaPosY;
    Vector2 _direction, _velocity;

    TouchScript()
    {
        //Field Initialization.
        _gesture = Gestures.Nothing;
        _direction = new Vector2(0, 0);
        _velocity = new Vector2(0, 0);

        //Other fields:
        _movementX = 0;
        _movementY = 0;
        _time = 0;
        _holdTime = 0;
    }

    //Getters or Properties:
    public static TouchScript Instance
    {
        get
        {
            if (_instance == null)
                _instance = new TouchScript();

            return _instance;
        }
    }
    public Gestures Gesture
    {
        get { return _gesture; }
    }
    public float DeltaPositionX
    {
        // Per-frame pixel delta as a fraction of the screen. For example, 54 px on a 1080 px wide
        // screen gives 0.05.
        get { return _deltaPosX / Screen.width; }
    }
    public float DeltaPositionY
    {
        get { return _deltaPosY / Screen.height; }
    }
    public Vector2 CurrentVelocity
    {//Get velocity on each [Update] when there is a [Slide].
        get { return new Vector2(_velocity.x / Screen.width, _velocity.y / Screen.height); }
    }
    public float AxisX
    {
        get { return _direction.x; }
    }
    public float AxisY
    {
        get { return _direction.y; }
    }
    //Methods Or Procedures here:
    public void DecelerateVelocity(float argDecelerationRate)
    {
        for (int i = 0; i < 2; i++)
        {
            // Raising the rate to the frame time makes the decay frame-rate independent. A rate of
            // 0.1 leaves 10% of the speed after one second, however many frames pass.
            _velocity[i] *= Mathf.Pow(argDecelerationRate, Time.unscaledDeltaTime);
            // Below 50 px/s the axis snaps to zero so the glide ends instead of creeping forever.
            if (Mathf.Abs(_velocity[i]) <= 50.0f)
            {
                _velocity[i] = 0f;
            }
        }
    }
    public void StopVelocity()
    {
        _velocity = Vector2.zero;
    }
    public void DetectTouch()
    {
        if (Input.touchCount > 0)
        {
            _touch = Input.GetTouch(0); //Using the first finger.

            switch (_touch.phase)
            {
                case TouchPhase.Began:

                    _prevPosX = _touch.position.x;     //set previous X Position for waiting TouchPhase.Moved.
                    _prevPosY = _touch.position.y;     //set previous Y Position.
                    _deltaPosX = 0f;                   //reset delta x
                    _deltaPosY = 0f;                   //reset delta y
                    // Every touch starts as Tap. Later phases can upgrade it to Slide, Hold or
                    // Swipe.
                    _gesture = Gestures.Tap;
                    _direction = new Vector2(0, 0);
                    _movementX = 0f;
                    _movementY = 0f;
                    _holdTime = 0f;
                    _time = 0f;
                    break;

                case TouchPhase.Moved:

                    // Time stops accumulating once past 0.75 s. This caps the swipe distance
                    // threshold at about 0.75 × 600 = 450 px.
                    if (_time <= 0.75f)
                    {
                        _time += Time.deltaTime;
                    }
                    // This tests the movement total from earlier frames, before this frame's delta
                    // is added. Slide is therefore set one frame late, by travel along either axis.
                    if (!(_movementX <= 5f && _movementX >= -5f) || !(_movementY <= 5f && _movementY >= -5f))
                    {
                        _gesture = Gestures.Slide;
                    }

                    _deltaPosX = _touch.position.x - _prevPosX;
                    _movementX += _deltaPosX;
                    _prevPosX = _touch.position.x;  //Update previous location.
                    _deltaPosY = _touch.position.y - _prevPosY;
                    _movementY += _deltaPosY;
                    _prevPosY = _touch.position.y;

                    // Pixels per second. The lerp factor of deltaTime × 10 (about 0.17 at 60 fps)
                    // smooths out jittery frames.
                    Vector2 targetVelocity = new Vector2(_deltaPosX, _deltaPosY) / Time.unscaledDeltaTime;
                    _velocity = Vector2.Lerp(_velocity, targetVelocity, Time.unscaledDeltaTime * 10f);

                    // The hold timer resets once either axis has moved at least 5 px in total, so a
                    // drag along a single axis does not count toward Hold.
                    if ((_movementX >= 5f || _movementX <= -5f) || (_movementY >= 5f || _movementY <= -5f))
                        _holdTime = 0f;
                    else
                    {
                        _holdTime += Time.deltaTime;
                        if (_holdTime >= 0.3f)
                            _gesture = Gestures.Hold;
                    }

                    break;
                case TouchPhase.Stationary:

                    if (_time <= 0.75f)
                    {
                        _time += Time.deltaTime;
                    }
                    _holdTime += Time.deltaTime;

                    //No delta position.
                    _velocity = Vector2.Lerp(_velocity, Vector2.zero, Time.unscaledDeltaTime * 10f);
                    if (_holdTime > 0.3f)
                        _gesture = Gestures.Hold;

                    break;

                // Runs on Ended and Canceled. A Tap that never became Slide or Hold is reported
                // unchanged.
                default:

                    if (_gesture != Gestures.Tap)
                    {
                        // A swipe needs at least 600 px per elapsed second of travel. For example,
                        // after 0.5 s a 300 px move counts.
                        if (_movementX >= 300.0f * _time * 2)
                        {
                            _direction.x = 1f;
                            _gesture = Gestures.Swipe;
                        }
                        else if (_movementX <= -300.0f * _time * 2)
                        {
                            _direction.x = -1f;
                            _gesture = Gestures.Swipe;
                        }

                        if (_movementY >= 300.0f * _time * 2)
                        {
                            _direction.y = 1f;
                            _gesture = Gestures.Swipe;
                        }
                        else if (_movementY <= -300.0f * _time * 2)
                        {
                            _direction.y = -1f;
                            _gesture = Gestures.Swipe;
                        }

                        // A Slide or Hold that misses every threshold is reported as failed.
                        // _direction keeps its value until the next Began.
                        if (_gesture != Gestures.Swipe)
                            _gesture = Gestures.GestureFailed;
                    }
                    _movementX = 0f;
                    _time = 0f;
                    break;
            }
        }
        else
        {
            // The gesture from Ended is only readable until the next call with no touches.
            _gesture = Gestures.Nothing;
        }
    }
}
