/*
 * Models delivery orders. An OrderHead holds lines, each asking for a quantity of one item type,
 * and a delivered item is offered to the lines in list order until one accepts it. Completion and
 * the delivered count are both read back from the lines' remaining quantities.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ItemOrderSystem
{
    public enum OrderItemType
    {
        A,
        B,
        C,
        D
    }

    public static class OrderSystem
    {
        public static OrderItemType GetRandomItemType()
        {
            OrderItemType retVal = OrderItemType.A;

            // Range with int bounds excludes the upper bound, so it yields 1 to 4, one value per
            // type, each equally likely; the default A is never kept by falling through.
            switch (UnityEngine.Random.Range(1, 5))
            {
                case 1:
                    retVal = OrderItemType.A;
                    break;
                case 2:
                    retVal = OrderItemType.B;
                    break;
                case 3:
                    retVal = OrderItemType.C;
                    break;
                case 4:
                    retVal = OrderItemType.D;
                    break;
            }

            return retVal;
        }
    }


    public class OrderLine
    {
        public OrderItemType itemType;
        public int orderQuantity;
        public int remainingQuantity;

        public OrderLine(OrderItemType type, int quantity)
        {
            itemType = type;
            orderQuantity = quantity;
            remainingQuantity = quantity;
        }

        /// <summary>
        /// Accepts an item only of its own type and only while some remain, so this method never
        /// takes remainingQuantity below 0.
        /// </summary>
        public bool TryAddDeliveryItem(OrderItemType type)
        {
            if (type != itemType)
            {
                return false;
            }

            if (remainingQuantity < 1)
            {
                return false;
            }

            remainingQuantity--;

            return true;
        }

        public bool CheckLineComplete()
        {
            if(remainingQuantity > 0)
            {
                return false;
            }

            return true;
        }
    }

    public class OrderHead
    {
        public List<OrderLine> orderLines;

        public OrderHead()
        {
            orderLines = new List<OrderLine>();
        }

        public void AddOrderLine(OrderLine line)
        {
            orderLines.Add(line);
        }

        public bool TryAddDeliveryItem(OrderItemType type)
        {
            // The first line that accepts takes the item, so two lines of the same type fill in
            // list order; false means no line wanted it.
            for (int i = 0; i < orderLines.Count; i++)
            {
                if (orderLines[i].TryAddDeliveryItem(type))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckOrderComplete()
        {
            // An order with no lines counts as complete.
            for (int i = 0; i < orderLines.Count; i++)
            {
                if (!orderLines[i].CheckLineComplete()) 
                {
                    return false;
                };
            }

            return true;
        }

        public bool CheckHasItemType(OrderItemType type)
        {
            for(int i = 0; i < orderLines.Count; i++) 
            {
                if (orderLines[i].itemType == type)
                {
                    return true;
                }
            }

            return false;
        }

        public int GetCompletedItemsCount()
        {
            int retVal = 0;
            for (int i = 0; i < orderLines.Count; i++)
            {
                // Ordered minus remaining is what has been delivered. For a line of 3 with 1 left
                // and a line of 2 with 0 left, this gives 2 + 2 = 4.
                retVal = retVal + (orderLines[i].orderQuantity - orderLines[i].remainingQuantity);
            }

            return retVal;
        }
    }
}
