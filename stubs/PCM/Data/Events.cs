// Stand-in for the PCM host's project data server and its project events (DRAVEVIO.PCM.Data, DRAVEVIO.PCM.Data.Events):
// subscribers hear when a project has been opened or closed.
namespace DRAVEVIO.PCM.Data.Events
{
    public class ProjectOpenedPostEventArgs : System.EventArgs
    {
        public ProjectOpenedPostEventArgs(string projectName) { ProjectName = projectName; }
        public string ProjectName { get; }
    }

    public class ProjectClosedPostEventArgs : System.EventArgs
    {
        public ProjectClosedPostEventArgs(string projectName) { ProjectName = projectName; }
        public string ProjectName { get; }
    }

    public delegate void OpenProjectPostEventHandler(ProjectOpenedPostEventArgs e);
    public delegate void CloseProjectPostEventHandler(object sender, ProjectClosedPostEventArgs e);
}

namespace DRAVEVIO.PCM.Data
{
    using DRAVEVIO.PCM.Data.Events;

    public class ProjectDataServer
    {
        public event OpenProjectPostEventHandler OpenProjectPostEvent;
        public event CloseProjectPostEventHandler CloseProjectPostEvent;
        public void OpenProject(string name) { OpenProjectPostEvent?.Invoke(new ProjectOpenedPostEventArgs(name)); }
        public void CloseProject(string name) { CloseProjectPostEvent?.Invoke(this, new ProjectClosedPostEventArgs(name)); }
    }
}
