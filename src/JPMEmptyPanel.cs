/*
 * Panel subtype that adds no members and behaves exactly as its base Panel.
 */
using UnityEngine;

public class JPMEmptyPanel : Panel
{

}
