/*
 * Exercises the event bus through the Get.Event accessor and EventManager directly. It checks that
 * the events scene shows a triggered score, and that a synchronous Trigger reaches each listener
 * until that listener is removed. It also checks that Enqueue defers delivery to a later frame,
 * and that the singleton is found, kept across a scene load and replaced once destroyed.
 */
using NorviMex.Example;
using NorviMex.Tools.Core.Event;
using NorviMex.Tools.Core.Event.X.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace NorviMex.Tests
{
    public class EventBusTests : EngineTest
    {
        /// <summary>
        /// Records the score of the last event each handler received; both fields start at 0, which
        /// tells an undelivered event apart from the scores 3, 5 and 7 used below.
        /// </summary>
        private class Receiver
        {
            public int first, second;
            public void First(OnScoreUpdated e) => first = e.score;
            public void Second(OnScoreUpdated e) => second = e.score;
        }

        [Fact]
        public void EventsSceneShowsTheTriggeredScore()
        {
            Start("events");
            Assert.Contains("Canvas/Score  text=\"100\"", Host.Show());
        }

        [Fact]
        public void TriggerReachesEveryHandlerUntilRemoved()
        {
            var receiver = new Receiver();
            Get.Event.AddListener(new OnScoreUpdated(), receiver.First);
            Get.Event.AddListener(new OnScoreUpdated(), receiver.Second);

            Get.Event.Trigger(new OnScoreUpdated(5));
            Assert.Equal(5, receiver.first);
            Assert.Equal(5, receiver.second);

            // Only First is removed, so the trigger with 7 updates second while first keeps 5.
            Get.Event.RemoveListener(new OnScoreUpdated(), receiver.First);
            Get.Event.Trigger(new OnScoreUpdated(7));
            Assert.Equal(5, receiver.first);
            Assert.Equal(7, receiver.second);
        }

        [Fact]
        public void EnqueuedEventRunsOnTheNextFrame()
        {
            var receiver = new Receiver();
            Get.Event.AddListener(new OnScoreUpdated(), receiver.First);
            PlayerLoopStandIn.Frame();

            // Enqueue does not deliver at once: first stays 0 until the following Frame call,
            // which delivers 3.
            Get.Event.Enqueue(new OnScoreUpdated(3));
            Assert.Equal(0, receiver.first);
            PlayerLoopStandIn.Frame();
            Assert.Equal(3, receiver.first);
        }

        [Fact]
        public void SingletonIsFoundOrCreatedKeptAcrossScenesAndForgottenWhenDestroyed()
        {
            var existing = new GameObject("Bus").AddComponent<EventManager>();
            Assert.Same(existing, EventManager.Instance);

            PlayerLoopStandIn.RegisterScene("other", () => { });
            SceneManager.LoadScene("other");
            PlayerLoopStandIn.Frame();
            Assert.True(EventManager.IsInstanciated);
            Assert.Same(existing, Get.Event);

            // After the destroy and one frame, no instance is reported, and reading Instance
            // yields a new object named EventManager rather than the destroyed component.
            Object.Destroy(existing.gameObject);
            PlayerLoopStandIn.Frame();
            Assert.False(Get.IsEventInstanciated);
            Assert.NotSame(existing, EventManager.Instance);
            Assert.Equal("EventManager", EventManager.Instance.name);
        }
    }
}
