/*
 * Tracks the shown view, the view before it and one popup, and sends the Escape key to the popup
 * first. ShowView hides the current view, records it as previous and shows the new one, so Back
 * only swaps between the last two views: after A, then B, then C, Back gives B and Back again
 * gives C.
 */
using UnityEngine;

public class ViewManager : Singleton<ViewManager>
{
    public IView CurrentView
    {
        get;
        private set;
    }

    public IView PreviousView
    {
        get;
        private set;
    }

    public IPopup CurrentPopup
    {
        get;
        private set;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            PerformBack();
        }
    }

    public void Back()
    {
        ShowView(PreviousView);
    }

    public void ShowView(IView view)
    {
        // Showing the current view again does nothing, so PreviousView is kept.
        if (view == CurrentView)
        {
            return;
        }
        if (CurrentView != null)
        {
            CurrentView.Hide();
        }

        PreviousView = CurrentView;

        CurrentView = view;
        if (CurrentView != null)
        {
            CurrentView.Show();
        }
    }

    public void ShowPopup(IPopup popup)
    {
        // Overlay popups are shown and hidden without being tracked, so they never replace
        // CurrentPopup or receive the back key.
        if (!(popup is IOverlay))
        {
            CurrentPopup = popup;
        }

        popup.Show();
    }

    public void HidePopup(IPopup popup)
    {
        if (popup is IOverlay)
        {
            popup.Hide();
            return;
        }
        // A non-overlay popup is hidden only if it is the tracked one.
        if (CurrentPopup != null && popup == CurrentPopup)
        {
            popup.Hide();
            CurrentPopup = null;
        }
    }

    /// <summary>
    /// The back key goes to the tracked popup first. With no popup and no view shown, it does nothing.
    /// </summary>
    private void PerformBack()
    {
        if (CurrentPopup != null)
        {
            CurrentPopup.Back();
        }
        else if (CurrentView != null)
        {
            CurrentView.Back();
        }
    }
}
