using System;
using System.Linq;
using RenleTra;
using UnityEngine;
using Xunit;

public class FlowTests : EngineTest
{
    // A machine as a scene holds it: the states on inactive children, listed in order.
    static T Machine<T>(params Type[] states) where T : BaseFSM
    {
        return Build<T>(typeof(T).Name, fsm =>
        {
            foreach (var t in states)
            {
                var go = Child(fsm.gameObject, t.Name, t);
                go.SetActive(false);
                fsm.states.Add((GameState)go.GetComponent(t));
            }
        });
    }

    [Fact]
    public void AlienMapStart_finishes_at_once_and_the_machine_enters_the_next_state()
    {
        var fsm = Machine<TutorialFSM>(typeof(AlienMapStart), typeof(EndGame));
        // Start enters it, it finishes inside StateEnter, and the same frame's Update moves on.
        Frames(1);
        Assert.False(fsm.states[0].gameObject.activeSelf);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        Frames(3);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }
}
