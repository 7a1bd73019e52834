// Something that shows a notification badge (NotificationBadge), written from its implementer.
public interface I_Badgeable
{
}
