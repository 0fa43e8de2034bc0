/*
 * Names the commands a packet can carry; members take implicit values from 0 in declaration order,
 * so an unset XmlPacket.Command reads as REFRESH_REPORT, and ToXml writes each member by its name.
 */
namespace Domain.ReaderManager
{
    public enum CommandsEnum
    {
        REFRESH_REPORT,
        REFRESH_LOGO,
        LOGOUT,
        RELOAD_SETTINGS,
        FLUSH_CACHE,
        SLAVE_COPY_PARTNER,
        SLAVE_COPY_PRODUCT,
        FURS_SEND,
        FURS_ACTIVE,
        FURS_UPDATE_SETTINGS,
        INVENTORY_MODE,
        RESET_REPORT,
        POS_EVENT,
        SHOW_MESSAGE,
        DELETE_FILE,
        DOWNLOAD_FILE,
        UPLOAD_FILE,
        SEND_SMS,
        MQTT_SENDINFO,
        MQTT_CONNECTED,
        MQTT_DISCONNECTED,
        MQTT_SET_MASTER,
        TITANIA_SERVERLIST_REQ,
        TITANIA_SERVERLIST_RES,
        TITANIA_HELP,
        TITANIA_SETDB,
        TITANIA_APPUPDATE,
        TITANIA_TEST,
        RFID_PROCESSCARD,
        RFID_RESETREADER,
        RFID_KEYDATA,
        RFID_CLEANED,
        RFID_ADDKEY,
        RFID_DELETEKEY,
        RFID_DELETEKEYHOSTEL,
        RFID_BEEP,
        RFID_OPENDOOR,
        RFID_ERROR
    }
}
