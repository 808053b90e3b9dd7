/*
 * Drives a camera that trails a target transform, with its tuning held in CameraSettingsDataModel
 * records kept in the base model's property store. SetSettings must run first: it records the
 * target and default settings and parents an empty offset object to the target, and LateUpdate
 * does nothing until that object exists. Each frame LateUpdate eases distance, yaw and height
 * toward the active settings. The active settings are the top of a stack fed by PushSettings and
 * PopSettings, or the defaults when the stack is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

//-----------------------------------------------------------------------------------------------------------
public class CameraSettingsDataModel : BaseDataModel
{
  public CameraSettingsDataModel() { }
  //-----------------------------------------------------------------------------------------------------------
  public CameraSettingsDataModel(string data) : base(data) { }

  //-----------------------------------------------------------------------------------------------------------
  public string Name
  {
    get { return GetProperty<string>(string.Empty, "Name"); }
    set { SetProperty<string>(value, "Name"); }
  }

  //-----------------------------------------------------------------------------------------------------------
  public Vector3 TargetOffset
  {
    // Stored as "(x, y, z)" text in full precision and the invariant culture, and parsed back; the
    // default is the zero vector.
    get { return Utils.MathUtils.Parse(GetProperty<string>("(0, 0, 0)", "TargetOffset")); }
    set { SetProperty<string>(string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", value.x, value.y, value.z), "TargetOffset"); }
  }

  //-----------------------------------------------------------------------------------------------------------
  public float Distance
  {
    // Wanted distance behind the offset point, with 10 passed as the default.
    get { return GetProperty<float>(10.0f, "Distance"); }
    set { SetProperty<float>(value, "Distance"); }
  }

  //-----------------------------------------------------------------------------------------------------------
  public float Height
  {
    get { return GetProperty<float>(1.0f, "Height"); }
    set { SetProperty<float>(value, "Height"); }
  }

  //-----------------------------------------------------------------------------------------------------------
  public float RotationDamping
  {
    // With the default of 0 the lerp fraction in LateUpdate is 0, so the camera's yaw never turns
    // toward the target's until a value is set.
    get { return GetProperty<float>(0.0f, "RotationDamping"); }
    set { SetProperty<float>(value, "RotationDamping"); }
  }

  //-----------------------------------------------------------------------------------------------------------
  public float DistanceDamping
  {
    // Multiplied by Time.deltaTime to give the per-frame lerp fraction: a value of 1 at 50 frames
    // per second closes about 2% of the remaining gap each frame.
    get { return GetProperty<float>(1.0f, "DistanceDamping"); }
    set { SetProperty<float>(value, "DistanceDamping"); }
  }

  //-----------------------------------------------------------------------------------------------------------
  public float HeightDamping
  {
    get { return GetProperty<float>(1.0f, "HeightDamping"); }
    set { SetProperty<float>(value, "HeightDamping"); }
  }
}


//-----------------------------------------------------------------------------------------------------------
public class SmoothFollowCamera : MonoBehaviour 
{
  /// <summary>
  /// Eased distance carried between frames; SetSettings resets it to the default distance so the
  /// first frames do not ease out from zero.
  /// </summary>
  private float currentDistance;

  // The target we are following
  public Transform target;

  // Child of target to move around
  private Transform offsetTarget;

  // Default setting when no active trigger
  public CameraSettingsDataModel defaultSettings;

  // Camera settings
  Stack<CameraSettingsDataModel> extraSettings = new Stack<CameraSettingsDataModel>();

  //-----------------------------------------------------------------------------------------------------------
  public CameraSettingsDataModel currentSettings
  {
    get
    {
      // A settings object pushed on the stack overrides the defaults. The result is null only when
      // no defaults were set and the stack is empty.
      CameraSettingsDataModel ret = defaultSettings;
      if(extraSettings.Count > 0)
      {
        ret = extraSettings.Peek();
      }
      return ret;
    }
  }

  //-----------------------------------------------------------------------------------------------------------
  public void SetSettings(Transform t, CameraSettingsDataModel s)
  {
    target = t;
    defaultSettings = s;

    // A null s still replaces the target and the defaults, but it leaves the eased distance and
    // the existing offset child untouched.
    if(defaultSettings != null)
    {
      currentDistance = defaultSettings.Distance;

      // An empty object as the offset child; the one made for an earlier target goes.
      if(offsetTarget != null)
      {
        // Unity's Destroy takes effect at the end of the frame, so the old child and the new one
        // briefly exist together.
        Destroy(offsetTarget.gameObject);
      }
      GameObject go = new GameObject("CameraOffsetTarget");
      // Because the child is parented to the target, it follows the target's movement and
      // rotation, and its local position is the offset in the target's own space.
      go.transform.parent = target;
      go.transform.localPosition = defaultSettings.TargetOffset;
      // An identity local rotation makes the child's yaw equal the target's, which is what
      // LateUpdate reads as the wanted angle.
      go.transform.localRotation = Quaternion.identity;
      offsetTarget = go.transform;
    }
  }

  //-----------------------------------------------------------------------------------------------------------
  public void LateUpdate() 
  {
    // LateUpdate needs SetSettings to have run with non-null settings, and needs an active
    // settings record.
    if (target == null || offsetTarget == null || currentSettings == null)
    {
      return;
    }

    // Reapplied every frame so that the offset of a pushed or popped settings record takes effect
    // at once.
    offsetTarget.localPosition = currentSettings.TargetOffset;

    Vector3 wantedPosition = offsetTarget.position;
    float wantedRotationAngle = offsetTarget.eulerAngles.y;
    float wantedHeight = wantedPosition.y + currentSettings.Height;

    //-----
    float currentRotationAngle =  this.transform.eulerAngles.y;
    float currentHeight = this.transform.position.y;

    // Example: DistanceDamping 1 and deltaTime 0.02 give t = 0.02, so easing from 10 toward 5
    // yields 10 + (5 - 10) * 0.02 = 9.9.
    currentDistance = Mathf.Lerp(currentDistance, currentSettings.Distance, currentSettings.DistanceDamping * Time.deltaTime);

    // Damp the rotation around the y-axis
    currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, currentSettings.RotationDamping * Time.deltaTime);

    // Damp the height
    currentHeight = Mathf.Lerp(currentHeight, wantedHeight, currentSettings.HeightDamping * Time.deltaTime);

    // Convert the angle into a rotation
    Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

    // Set the position of the camera on the x-z plane to:
    // distance meters behind the target
    transform.position = wantedPosition;
    // Moves back along the damped yaw: at angle 0, forward is +z, so the camera ends
    // currentDistance units toward -z from the offset point before its height is replaced.
    transform.position -= currentRotation * Vector3.forward * currentDistance;

    // Set the height of the camera
    transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

    // Always look at the target
    transform.LookAt(offsetTarget);

    // Editor-only guide lines: red toward the target and blue toward the offset point.
    Debug.DrawLine(this.transform.position, target.position, Color.red);
    Debug.DrawLine(this.transform.position, offsetTarget.position, Color.blue);
  }

  //-----------------------------------------------------------------------------------------------------------
  public void PushSettings(CameraSettingsDataModel settings)
  {
    // The record is stored by reference, so later changes to it show up while it is on top.
    extraSettings.Push(settings);
  }

  //-----------------------------------------------------------------------------------------------------------
  public void PopSettings()
  {
    // Popping an empty stack is ignored, and the camera falls back to the defaults.
    if(extraSettings.Count > 0)
    {
      extraSettings.Pop();
    }
  }
}
