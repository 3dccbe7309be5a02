/*
 * Tracks which camera is active among two inspector-filled lists, selectable and special, using
 * one index per list plus a flag that picks the list. Each switch first disables every camera in
 * both lists, then enables the chosen one and moves the AudioListener on this object under it.
 * While IsCameraLocked is set, only the indices and the callback change. The latest Awake sets the
 * static instance, and OnDestroy clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public delegate void OnActivateCameraCallback();
    private static CameraManager instance;
    public List<Camera> SelectableCameras;
    public List<Camera> SpecialCameras;
    private int activeSelectableIndex;
    private int activeSpecialIndex;
	private bool isActiveSelectable;
    private AudioListener listener;
    // Executed when camera is activated
    public OnActivateCameraCallback onActivateCameraCallback;

    public bool IsCameraLocked { get; set; }

    public static CameraManager GetInstance()
    {
        return instance;
    }

    public static bool IsValid()
    {
        // ReferenceEquals skips Unity's destroyed-object check, so a destroyed camera still counts
        // as valid; reading ActiveCamera with an empty active list throws from the list indexer.
        if (object.ReferenceEquals(instance, null) || object.ReferenceEquals(instance.ActiveCamera, null))
        {
            return false;
        }

        return true;
    }

	public Camera ActiveCamera
	{
		get
		{
			// Each list keeps its own index, so switching back to a list restores the camera last
			// used in it.
			return isActiveSelectable ? SelectableCameras[activeSelectableIndex] : SpecialCameras[activeSpecialIndex];
		}
	}

	public void SwitchToSelectedCamera()
	{
		isActiveSelectable = true;
		DeactivateAllCameras();
		ActivateActiveCamera();
	}

	public void SwitchToCamera(int index, bool isSelectable)
	{
		if (isSelectable)
		{
			// An index past the end leaves that list's stored index unchanged, but the list flag
			// still changes. With three special cameras, SwitchToCamera(5, false) reactivates the
			// last-used special camera.
			if (index < SelectableCameras.Count)
			{
				activeSelectableIndex = index;
			}
		}
		else
		{
			if (index < SpecialCameras.Count)
			{
				activeSpecialIndex = index;
			}
		}

		isActiveSelectable = isSelectable;
		DeactivateAllCameras();
		ActivateActiveCamera();
	}

    public void SwitchCamera(Camera camera)
    {
        // The selectable list is searched first, so a camera in both lists is treated as
        // selectable; a camera in neither list is ignored.
        int index = SelectableCameras.FindIndex((c) => { return c == camera; } );

        if (index >= 0)
        {
            SwitchToCamera(index, true);
            return;
        }

        index = SpecialCameras.FindIndex((c) => { return c == camera; });

        if (index >= 0)
        {
            SwitchToCamera(index, false);
            return;
        }
    }

    void Awake()
    {
        instance = this;
		activeSelectableIndex = 0;
		activeSpecialIndex = 0;
		isActiveSelectable = true;
        listener = GetComponent<AudioListener>();

        DeactivateAllCameras();
        ActivateActiveCamera();
    }

    void OnDestroy()
    {
        instance = null;
    }

	private void DeactivateAllCameras()
	{
        if (!IsCameraLocked)
        {
            for (int i = 0; i < SelectableCameras.Count; ++i)
            {
                SelectableCameras[i].enabled = false;
            }

            for (int i = 0; i < SpecialCameras.Count; ++i)
            {
                SpecialCameras[i].enabled = false;
            }
        }
	}

    private Camera activeCamera;
	private void ActivateActiveCamera()
	{
        // The callback fires only when a callback is set and the camera differs from the last one
        // seen. activeCamera is updated only in that case, so switches made while no callback is
        // set are not tracked.
        if (activeCamera != ActiveCamera && onActivateCameraCallback != null)
        {
            activeCamera = ActiveCamera;
            onActivateCameraCallback();
        }

        if (!IsCameraLocked)
        {
            ActiveCamera.enabled = true;
            
            if (listener != null)
            {
                // Parenting the listener to the active camera makes audio follow that camera's
                // position.
                listener.transform.parent = ActiveCamera.transform;
            }
        }
	}
}
