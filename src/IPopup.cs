/*
 * Contract for popups: show, hide, report if active, and handle back.
 */
using UnityEngine;

public interface IPopup
{
    void Show();
    void Hide();
    bool isActive();
    void Back();
}
