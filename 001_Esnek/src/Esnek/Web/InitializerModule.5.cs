using System;
using System.Collections.Generic;
using System.Web;

namespace Esnek.Web
{
    public partial class InitializerModule : IHttpModule
    {
        public void Init(System.Web.HttpApplication context)
        {
            context.PostAcquireRequestState += OnPostAcquireRequestState;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Runs once the session is there: gives the request the state the live-edit actions read.
        /// </summary>
        private void OnPostAcquireRequestState(object sender, EventArgs e)
        {
            HttpContext context = ((System.Web.HttpApplication)sender).Context;
            if (context.Session != null && context.Session["Messages"] == null)
                context.Session["Messages"] = new List<string>();
        }
    }
}
