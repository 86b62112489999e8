/*
 * Visitor over the model graph, with one Process method for each of nine node kinds. A walker
 * calls the matching method for each scene, view, target, model, action point, viewpoint,
 * slideshow, main menu scene or graph renderer it meets.
 */
using Lorsavo.LorveVio.MLC.Graphs.Renderers;

namespace Lorsavo.LorveVio.MLC
{
    public interface IVisitorAction
    {
        void ProcessScene(Scene scene);
        void ProcessView(View view);
        void ProcessTarget(Target target);
        void ProcessModel(Model model);
        void ProcessActionPoint(ActionPoint actionPoint);
        void ProcessViewPoint(IViewPoint viewPoint);
        void ProcessSlideshow(Slideshow slideshow);
        void ProcessMainMenuScene(global::MainMenuScene mainMenuScene);
        void ProcessGraphRenderer(GraphRenderer graphRenderer);
    }
}
