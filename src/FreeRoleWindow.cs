using System.Linq;
using KBEngine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FreeRoleWindow : Window<IEnumerable<Role>>
{
    private List<Role> freeRoles;
    public Image RoleImage;
    public Image WindowImage;
    /// <summary>
    /// The list is copied so removing shown roles leaves the caller's collection untouched; the
    /// first role is shown at once.
    /// </summary>
    protected override void SetContent(IEnumerable<Role> roles)
    {
        freeRoles = roles.ToList();
        RoleImage.sprite = freeRoles.First().resource.Icon;
    }
    protected override void CloseRendering()
    {
        Sequence seq = DOTween.Sequence();
        // Shrinks the window first; the base close runs only after the tween completes.
        seq.Append(WindowImage.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack));
        seq.OnComplete(() =>
        {
            base.CloseRendering();
        });
    }
    public void OnOkButtonClick()
    {
        // Throws on an empty list. The shown role is removed and the next one shown; after the
        // last one the window closes.
        Role r = freeRoles.First();
        freeRoles.Remove(r);
        if (freeRoles.Count > 0)
        {
            RoleImage.sprite = freeRoles.First().resource.Icon;
            RoleImage.transform.DOKill();
            RoleImage.transform.DOScale(Vector3.one, 0.2f).
            ChangeStartValue(Vector3.zero).SetEase(Ease.OutBack);
        }
        else
            Close();
    }

}
