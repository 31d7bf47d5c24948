// Stand-in for Consolation.Console, the in-game log console (GameMgr only declares a property of this type).
using UnityEngine;

namespace Consolation
{
    public class Console : MonoBehaviour
    {
    }
}
