namespace RalriTra.Transports
{
    //
    // Summary:
    //     Bluetooth GATT Status Codes
    public enum NativeBleGattStatus
    {
        //
        // Summary:
        //     A GATT operation completed successfully
        SUCCESS = 0,
        //
        // Summary:
        //     The attribute handle is invalid
        INVALID_HANDLE = 1,
        //
        // Summary:
        //     GATT read operation is not permitted
        READ_NOT_PERMITTED = 2,
        //
        // Summary:
        //     GATT write operation is not permitted
        WRITE_NOT_PERMITTED = 3,
        //
        // Summary:
        //     The request PDU is invalid
        INVALID_PDU = 4,
        //
        // Summary:
        //     Insufficient authentication for a given operation
        INSUFFICIENT_AUTHENTICATION = 5,
        //
        // Summary:
        //     The given request is not supported
        REQUEST_NOT_SUPPORTED = 6,
        //
        // Summary:
        //     A read or write operation was requested with an invalid offset
        INVALID_OFFSET = 7,
        //
        // Summary:
        //     Insufficient authorization for a given operation
        INSUFFICIENT_AUTHORIZATION = 8,
        //
        // Summary:
        //     The prepare write queue is full
        PREPARE_QUEUE_FULL = 9,
        //
        // Summary:
        //     No attribute was found
        NOT_FOUND = 10,
        //
        // Summary:
        //     The attribute cannot be read or written using the Read Blob Request
        NOT_LONG = 11,
        //
        // Summary:
        //     The encryption key size is insufficient
        INSUFFICIENT_KEYSIZE = 12,
        //
        // Summary:
        //     The attribute value length is invalid for the operation
        INVALID_ATTRIBUTE_LENGTH = 13,
        //
        // Summary:
        //     A GATT operation failed due to an unlikely error
        ERROR_UNLIKELY = 14,
        //
        // Summary:
        //     Encryption is required before a read or write operation can succeed
        INSUFFICIENT_ENCRYPTION = 15,
        //
        // Summary:
        //     The attribute type is not a supported grouping attribute
        UNSUPPORTED_GROUP_TYPE = 16,
        //
        // Summary:
        //     Insufficient resources available to complete a requested operation
        INSUFFICIENT_RESOURCE = 17,
        //
        // Summary:
        //     An operation was requested with an invalid value
        ILLEGAL_PARAMETER = 135,
        //
        // Summary:
        //     GATT error code returned by Bluedroid when not enough memory available to complete
        //     GATT operation.
        NO_RESOURCES = 128,
        //
        // Summary:
        //     GATT error code returned by Bluedroid when stack is in invalid state to process
        //     request.
        INTERNAL_ERROR = 129,
        //
        // Summary:
        //     GATT error code returned by Bluedroid when remote device has reset and attempts
        //     to restore bonds.
        WRONG_STATE = 130,
        //
        // Summary:
        //     GATT error code returned by Bluedroid when no ore space available to store the
        //     profile/service.
        DB_FULL = 131,
        //
        // Summary:
        //     GATT error code returned by Bluedroid when device is busy with another operation.
        BUSY = 132,
        //
        // Summary:
        //     GATT error code returned by Bluedroid when generic error.
        ERROR = 133,
        //
        // Summary:
        //     GATT error code when write response has been sent.
        COMMAND_STARTED = 134,
        //
        // Summary:
        //     A GATT operation is currently in progress for that device.
        PENDING = 136,
        //
        // Summary:
        //     GATT error code returned by Bluedroid when authentication failed.
        AUTHENTICATION_FAILED = 137,
        //
        // Summary:
        //     GATT error code returned by Bluedroid when more command to complete request.
        MORE = 138,
        //
        // Summary:
        //     GATT error code returned by Bluedroid when command specified invalid data.
        INVALID_CONFIGURATION = 139,
        //
        // Summary:
        //     GATT error code returned by Bluedroid when service started.
        SERVICE_STARTED = 140,
        //
        // Summary:
        //     The link is encrypted without man-in-the-middle protection, the security check
        //     failed.
        ENCRYPTED_NO_MITM = 141,
        //
        // Summary:
        //     The link is not encrypted, the security check failed.
        NOT_ENCRYPTED = 142,
        //
        // Summary:
        //     GATT error code returned by Bluedroid when GATT server is out of resources to
        //     handle..
        CONNECTION_CONGESTED = 143,
        //
        // Summary:
        //     The operation failed with a value-specific reason.
        FAILURE = 257,
        //
        // Summary:
        //     The GATT operation failure reason is unknown
        UNKNOWN = 65535
    }
}
