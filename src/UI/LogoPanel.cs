/*
 * Declares a panel type that adds nothing to PanelBase.
 */
using UnityEngine;

namespace UI
{
    public class LogoPanel : PanelBase
    {
    }
}
