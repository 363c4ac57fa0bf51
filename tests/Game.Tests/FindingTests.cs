/*
 * Tests finding stars and moving the view: selection and its highlights, the next and previous
 * keys, the overview, planet focus, notifications and the camera rig. Each test begins a
 * single-player game, drives it with key, click, move, hold and wait commands, and checks GUI
 * labels, the number of Circle(Clone) and Line(Clone) objects, and camera positions. Waits after
 * each command give the view time to move or fade before anything is read.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Sights;

// Select, browse, overview, planet view, notifications, camera.
public class FindingTests
{
    [Fact]
    public void ClickingAStarLightsItAndOpensItsBoxEscapeClosesIt()
    {
        using Play play = new Play();
        play.Begin();
        // Escape first clears any selection, so no circles or name label are left before the
        // click.
        play.Do("key escape");
        play.Do("wait 1");
        Assert.Equal(0, Count("Circle(Clone)"));
        Assert.Null(play.Control(Star(0).GetName(), "Label"));
        Vector3 onScreen = Camera.main.WorldToScreenPoint(Star(0).transform.position);
        // A raycast through star 0's screen point finds the star actually hit, since a nearer star
        // may cover star 0; the rest of the test checks that star.
        Physics.Raycast(Camera.main.ScreenPointToRay(onScreen), out RaycastHit hit);
        StarScript clicked = hit.collider.GetComponent<StarScript>();
        play.Do("click " + At(Star(0)));
        play.Do("wait 2");
        Assert.NotNull(play.Control(clicked.GetName(), "Label"));
        // Biomass and income lines appear only when the clicked star is star 0, the player's own.
        Assert.Equal(clicked == Star(0), play.Control(clicked.GetInfo().BiomassLine(), "Label") != null);
        Assert.Equal(clicked == Star(0), play.Control(clicked.GetInfo().IncomeLine(), "Label") != null);
        // The star and its neighbours each get a circle, so there are more circles than roads, and
        // at least one line per road.
        Assert.True(Count("Circle(Clone)") > clicked.GetConnectedTransforms().Length);
        Assert.True(Count("Line(Clone)") >= clicked.GetConnectedTransforms().Length);
        play.Do("key escape");
        play.Do("wait 1");
        Assert.Null(play.Control(clicked.GetName(), "Label"));
        Assert.Equal(0, Count("Circle(Clone)"));
    }

    [Fact]
    public void AStarNotOwnShowsNoBiomassAndDoesNotFocus()
    {
        using Play play = new Play();
        play.Begin();
        // A neighbour of the homeworld, selected through PlayerScript; the f key then opens no
        // planet view for it.
        StarScript other = Star(0).GetConnectedTransforms()[0].GetComponent<StarScript>();
        play.Find<PlayerScript>().ForceSelectStar(other.GetIndex());
        play.Do("wait 3");
        Assert.NotNull(play.Control(other.GetName(), "Label"));
        Assert.Null(play.Control(other.GetInfo().BiomassLine()));
        play.Do("key f");
        play.Do("wait 2");
        Assert.Null(play.Find<PlanetScript>());
    }

    [Fact]
    public void SelectLightsTheStarItsRoadsAndTheirRoadsButNoFurther()
    {
        using Play play = new Play();
        play.Begin();
        play.Do("key escape");
        play.Do("wait 1");
        Transform start = Star(5).transform;
        Transform[] ring = start.GetComponent<StarScript>().GetConnectedTransforms();
        // One circle for the start star, one per neighbour, and one per road out of each neighbour
        // other than the road back. Example: three neighbours with two further roads each give 1 +
        // 3 + 6 = 10.
        int expected = 1 + ring.Length + ring.Sum(n => n.GetComponent<StarScript>().GetConnectedTransforms().Count(t => t != start));
        Engine.stars.Select(3, 5, true);
        Assert.Equal(expected, Count("Circle(Clone)"));
        Transform skipped = ring[0];
        // A star passed in the exclude array is left out, so one fewer neighbour is returned.
        Assert.DoesNotContain(skipped, start.GetComponent<StarScript>().LightUp(2, 3, true, new[] { skipped }));
        Assert.Equal(ring.Length - 1, start.GetComponent<StarScript>().LightUp(2, 3, true, new[] { skipped }).Length);
    }

    [Fact]
    public void NextAndPrevKeysCycleThroughOwnStarsAndWrap()
    {
        using Play play = new Play();
        play.Begin();
        PlayerScript me = play.Find<PlayerScript>();
        Engine.Capture(7, 0);
        Engine.Capture(9, 0);
        play.Do("key n");
        play.Do("wait 4");
        Assert.NotNull(play.Control(Star(7).GetName(), "Label"));
        // With stars 0, 7 and 9 owned, n goes from 0 to 7, and the next after 7 is 9.
        Assert.Equal(9, me.GetNextStar(true));
        play.Do("key p");
        // Two presses of p go from 7 to 0 and then wrap to 9; from 9, next wraps to 0 and previous
        // is 7.
        play.Do("key p");
        play.Do("wait 4");
        Assert.NotNull(play.Control(Star(9).GetName(), "Label"));
        Assert.Equal(0, me.GetNextStar(true));
        Assert.Equal(7, me.GetNextStar(false));
        // The camera rig has moved to within 20 units of the selected star.
        Assert.True((play.Find<SpaceCamOrbit>().transform.position - Star(9).transform.position).magnitude < 20f);
        // From a star not one's own, or from none, the first own star comes next.
        me.ForceSelectStar(1);
        play.Do("wait 3");
        play.Do("key n");
        play.Do("wait 4");
        Assert.NotNull(play.Control(Star(0).GetName(), "Label"));
        play.Do("key escape");
        play.Do("wait 1");
        // With nothing selected, a click at this screen point also brings up star 0.
        play.Do("click 765 695");
        play.Do("wait 4");
        Assert.NotNull(play.Control(Star(0).GetName(), "Label"));
    }

    [Fact]
    public void OverviewPullsBackAndDrawsEveryStarThenReturns()
    {
        using Play play = new Play();
        play.Begin();
        play.Do("key f");
        play.Do("wait 2");
        play.Click("overview");
        play.Do("wait 3");
        // A local z below -200 shows the camera pulled back, and there is at least one circle per
        // star in the field.
        Assert.True(Camera.main.transform.localPosition.z < -200f);
        Assert.True(Count("Circle(Clone)") >= Engine.rules.numInField);
        play.Do("key o");
        play.Do("wait 3");
        Assert.True(Camera.main.transform.localPosition.z > -200f);
        Assert.NotNull(play.Control(Star(0).GetName(), "Label"));
    }

    [Fact]
    public void FocusShowsThePlanetAndItsBoxesEscapeReturns()
    {
        using Play play = new Play();
        play.Begin();
        play.Do("key f");
        play.Do("wait 2");
        GameObject planet = Scene.objects.Single(o => o.name == "Planet");
        // The homeworld's planet uses the jungle texture.
        Assert.Equal("jungle", planet.renderer.material.mainTexture.name);
        PlanetScript planetScript = play.Find<PlanetScript>();
        Assert.Equal(planetScript.classColours[4].g, planetScript.trailObject.GetComponent<LineRenderer>().startColor.g);
        Assert.NotNull(play.Control("build", "Button"));
        Assert.NotNull(play.Control("military", "Button"));
        Assert.NotNull(play.Control("battery", "Button"));
        play.Do("key escape");
        play.Do("wait 2");
        Assert.Null(play.Find<PlanetScript>());
        Assert.NotNull(play.Control(Star(0).GetName(), "Label"));
    }

    [Fact]
    public void NotesFadeAndClickingOneGoesToItsStar()
    {
        using Play play = new Play();
        play.Begin();
        Engine.Capture(9, 0);
        play.Do("wait 1");
        // Capturing star 9 posts a note with its name; clicking the note selects the star and
        // moves the rig to within 40 units.
        play.Click("Captured " + Star(9).GetName());
        play.Do("wait 4");
        Assert.NotNull(play.Control(Star(9).GetName(), "Label"));
        Assert.True((play.Find<SpaceCamOrbit>().transform.position - Star(9).transform.position).magnitude < 40f);
        play.Do("wait 8");
        // Twelve seconds after the capture, the note is gone.
        Assert.Null(play.Control("Captured " + Star(9).GetName()));
    }

    [Fact]
    public void ArrowKeysTurnTheRigWhichIdlesAfterFifteenSecondsAndZoomFollowsSetDistance()
    {
        using Play play = new Play();
        play.Begin();
        SpaceCamOrbit rig = play.Find<SpaceCamOrbit>();
        Quaternion before = rig.transform.rotation;
        play.Do("hold left 1");
        Quaternion turned = rig.transform.rotation;
        // Holding left for a second turns the rig; ten seconds later it has not moved, to three
        // decimals, and after seven more it turns again on its own.
        Assert.NotEqual(before.y, turned.y);
        play.Do("wait 10");
        Assert.Equal(turned.y, rig.transform.rotation.y, 3);
        play.Do("wait 7");
        Assert.NotEqual(turned.y, rig.transform.rotation.y);
        rig.SetDistance(50f);
        play.Do("wait 6");
        // Six seconds after SetDistance(50), the camera sits at local z -50.
        Assert.Equal(-50f, Camera.main.transform.localPosition.z, 0);
    }
}
