// Stand-in for the ad service's ad request and its builder: it carries the child-directed flag.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private readonly bool? tagForChildDirectedTreatment;

        private AdRequest(bool? tagForChildDirectedTreatment)
        {
            this.tagForChildDirectedTreatment = tagForChildDirectedTreatment;
        }

        public override string ToString()
        {
            return "child-directed " + (tagForChildDirectedTreatment.HasValue ? tagForChildDirectedTreatment.ToString() : "unset");
        }

        public class Builder
        {
            private bool? tagForChildDirectedTreatment;

            public Builder TagForChildDirectedTreatment(bool tag)
            {
                tagForChildDirectedTreatment = tag;
                return this;
            }

            public AdRequest Build()
            {
                // Only the child-directed flag is carried; the plug-in's builder also takes
                // keywords and test devices.
                return new AdRequest(tagForChildDirectedTreatment);
            }
        }
    }
}
