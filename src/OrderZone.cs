/*
 * Runs one delivery zone. It registers itself as a named objective, holds the current order, and
 * consumes grabbable items that stay inside its trigger, checking each against the order. The
 * NewOrder input builds a random order: it first reports the old order to the webservice if any of
 * its items were completed, then makes this zone the active objective. Completing an order also
 * reports it, and orderSaved keeps each order from being reported more than once.
 */
using ItemOrderSystem;
using UnityEngine;

public class OrderZone : MonoBehaviour
{
    public OrderHead order;

    public string objectiveName;
    public GameObject objectiveRoot;
    public Transform objectiveSpawn;
    DefaultActions inputAction;

    private void Awake()
    {
        inputAction = new DefaultActions();
    }


    void OnEnable()
    {
        inputAction.Enable();
    }


    private void OnDisable()
    {
        inputAction.Disable();
    }


    // Start is called before the first frame update
    void Start()
    {
        ObjectiveManager.RegisterObjective(objectiveName, objectiveRoot, objectiveSpawn);
    }

    // Update is called once per frame
    void Update()
    {
        if (inputAction.GALREVIKInput.NewOrder.triggered)
        {
            // Integer Random.Range excludes its upper bound, so this asks for 1 to 5 lines.
            CreateRandomOrder(UnityEngine.Random.Range(1, 6), 1, 4);
        }
    }

    bool orderSaved = false;
    public void SaveOrder()
    {
        // Nothing is sent for an order with no completed items, and nothing is sent a second time
        // for the same order.
        if (!orderSaved && order != null && order.GetCompletedItemsCount() > 0)
        {
            GALREVIKWebserviceController.instance.SaveOrder(order.CheckOrderComplete(), order.GetCompletedItemsCount(), null);
            orderSaved = true;
        }
    }

    public void CreateRandomOrder(int lineCount, int minQty, int maxQty)
    {
        // save the old order
        SaveOrder();

        // create the new one
        OrderHead newOrder = new OrderHead();
        // Cleared only after the old order has been reported, so that report is not blocked and
        // the new order can be reported later.
        orderSaved = false;

        for (int i = 0; i < lineCount; i++)
        {
            // With minQty 1 and maxQty 4, each line asks for 1 to 3 items, because the upper bound
            // is excluded.
            OrderLine line = new OrderLine(OrderSystem.GetRandomItemType(), UnityEngine.Random.Range(minQty, maxQty));
            // A drawn item type that is already in the order is skipped, so the order can have
            // fewer lines than lineCount.
            if (!newOrder.CheckHasItemType(line.itemType))
            {
                newOrder.AddOrderLine(line);
            }
        }

        this.order = newOrder;

        // to sound the bell
        GenericEventManager.TriggerEvent("OrderCreated");

        // set this zone as active objective
        ObjectiveManager.SetActiveObjective(objectiveName);
    }

    public void OnItemReceived(OrderItem item)
    {
        if (order != null)
        {
            // When the order does not accept the item, a NonOrderItemReceived event fires instead.
            if (order.TryAddDeliveryItem(item.type))
            {
                GenericEventManager.TriggerEvent("OrderItemReceived");
                // Completion is checked after each accepted item, so the completing delivery
                // triggers OnOrderCompleted once.
                if (order.CheckOrderComplete())
                {
                    OnOrderCompleted();
                }
            }
            else
            {
                GenericEventManager.TriggerEvent("NonOrderItemReceived");
            }
        }
        else
        {
            GenericEventManager.TriggerEvent("ItemDeliveredToNoOrder");
        }
        Destroy(item);
    }

    public void OnOrderCompleted()
    {
        GenericEventManager.TriggerEvent("OrderCompleted");
        SaveOrder();
    }

    private void OnTriggerStay(Collider other)
    {
        // consume item after touching for one frame
        if (other.gameObject.tag == "Grabable")
        {
            // Needs both the Grabable tag and an OrderItem component; any other collider in the
            // zone is ignored.
            OrderItem itemComponent = other.gameObject.GetComponent<OrderItem>();
            if (itemComponent != null)
            {
                OnItemReceived(itemComponent);
            }
        }
    }
}
