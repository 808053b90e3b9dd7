/*
 * Declares two empty marker classes that carry no data and have no members.
 */
using UI.Popups.Controllers;
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
    public class FoodLabelRefreshedEvent
    {
    }

    public class GoldLabelRefreshedEvent
    {
    }
}
