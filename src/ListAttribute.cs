/*
 * Property attribute that carries display options for a list field. These are a list name, an
 * element label with a first number, flags for delete, add, move-up and move-down buttons, a
 * button width and a header height.
 */
using UnityEngine;

public class ListAttribute : PropertyAttribute
{
    public string elementName = "Element";
    public int firstNumber = 0;
    public bool deleteButton = false, addButton = false, moveUpButton = false, moveDownButton = false;
    public string listName = string.Empty;
    public float buttonWidth = 20;
    public float headerHeight;

    /// <summary>
    /// Every parameter is optional and its default matches the field initializer, so a bare
    /// attribute gives no buttons, 20-unit button width, first number 0 and header height 0.
    /// </summary>
    public ListAttribute(string listName = "", string eName = "Element", int first = 0, bool deleteButton = false, bool addButton = false, bool moveUpButton = false, bool moveDownButton = false, float buttonW = 20, float headerHeight = 0)
    {
        this.listName = listName;
        this.elementName = eName;
        this.firstNumber = first;
        this.deleteButton = deleteButton;
        this.addButton = addButton;
        this.moveUpButton = moveUpButton;
        this.moveDownButton = moveDownButton;
        this.buttonWidth = buttonW;
        this.headerHeight = headerHeight;
    }
}
