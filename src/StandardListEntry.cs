// Base of the plain list entries (DetailedListEntry adds a detail side), written from its subclasses.
using UnityEngine;

public class StandardListEntry : MonoBehaviour
{
}
