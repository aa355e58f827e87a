/*
 * Declares serializable parameter groups for exit buttons, moving panels and nine UI anchor slots;
 * they hold data only and run no logic of their own.
 */
using UnityEngine;
using System;

[Serializable]
public class ExitButton_Parameters
{
    /// <summary>
    /// Unity does not serialize auto-properties, so endBarOnScreen and onLerping exist only at
    /// runtime.
    /// </summary>
    public bool endBarOnScreen { get; set; }
    public float buttonYPosition = 550f;
    public float leftButtonXPosition = 200f;
    public float rightButtonXPosition = 600f;
}

[Serializable]
public class MovingPanel_Parameters
{
    public movingPanel_StateEnum movingState;
    public UIPanel myPanel;
    public Vector3 myPointA;
    public Vector3 myPointB;
    public float mySpeed;
    public bool onLerping { get; set; }
}

[Serializable]
public class AnchorReference_Class
{
    public UIAnchor topLeft;
    public UIAnchor topCenter;
    public UIAnchor topRight;
    public UIAnchor midLeft;
    public UIAnchor midCenter;
    public UIAnchor midRight;
    public UIAnchor bottomLeft;
    public UIAnchor bottomCenter;
    public UIAnchor bottomRight;
}
