using UnityEngine;

namespace ItemOrderSystem
{
    /// <summary>
    /// Sits on a Grabable item and tells an OrderZone which item type it is.
    /// </summary>
    public class OrderItem : MonoBehaviour
    {
        public OrderItemType type;
    }
}
