namespace Cylaza.Mediware.CAS.Domain
{
    // The pages create these business classes but call none of their members.
    public class ReferenceBLL { }

    public class OutPatientBLL { }

    public class InvestigationBLL { }

    public class AppointmentBLL { }

    public class DoctorBLL { }

    public class InPatientBLL { }
}
