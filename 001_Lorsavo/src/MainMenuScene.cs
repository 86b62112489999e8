/*
 * Holds the list of selectable scenes, plus an optional graph with its renderer and an optional
 * user menu. Show uses the graph renderer only when both the graph and the renderer are set;
 * otherwise it hands over to the controller. Adding, inserting or removing a scene refreshes the
 * controller's buttons whenever a controller is assigned. Controller must be assigned before
 * Initialize.
 */
using System.Collections.Generic;

using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.MLC;
using Lorsavo.LorveVio.MLC.Graphs;
using Lorsavo.LorveVio.MLC.Graphs.Renderers;

/// <summary>
/// The main menu scene that displays multiple scenes to select from
/// </summary>
public class MainMenuScene
{
    #region Properties
    public ViewMenu UserMenu { get; set; }
    //Graph
    public Graph MainGraph { get; set; }
    public GraphRenderer GraphRenderer { get; set; }
    //~Graph

    private EntityCollection<Scene> Scenes { get; set; }
    public MainMenuSceneController Controller { get; set; }
    

    /// <summary>
    /// Both values must be non-null; a graph without a renderer falls back to the controller path.
    /// </summary>
    private bool IsGraphRenderer => MainGraph != null && GraphRenderer != null;
    #endregion
    private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

    public MainMenuScene(){
        Scenes = new EntityCollection<Scene>();
    }

    public virtual void Initialize(){
        Controller.Initialize(this);
    }

    /// <summary>
    /// Show main menu.
    /// </summary>
    public void Show()
    {
        Log.Info("Show MainMenuScene");
        if (IsGraphRenderer)
        {
            GraphRenderer.Show(MainGraph);
        }
        else
        {
            Controller.Show();
        }
    }


    /// <summary>
    /// Without a controller the list still changes, but no buttons are rebuilt.
    /// </summary>
    public void AddScene(Scene s){
        Scenes.Add(s);
        if(Controller != null){
            Controller.UpdateButtons(this);
        }
    }

    public void InsertScene(int index, Scene s){
        Scenes.Insert(index, s);
        if(Controller != null){
            Controller.UpdateButtons(this);
        }
    }
    
    public void RemoveScene(Scene s){
        Scenes.Remove(s);
        if(Controller != null){
            Controller.UpdateButtons(this);
        }
    }

    public int SceneCount { get { return Scenes.Count; } }

    public Scene[] GetScenes(){
        return Scenes.ToArray();
    }


}
