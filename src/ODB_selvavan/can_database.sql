CREATE DATABASE IF NOT EXISTS can_database;
USE can_database;

CREATE TABLE IF NOT EXISTS Manufacturer (
    IdManufacturer INT AUTO_INCREMENT PRIMARY KEY,
    ManufacturerName VARCHAR(45)
);

CREATE TABLE IF NOT EXISTS Model (
    IdModel INT AUTO_INCREMENT PRIMARY KEY,
    ModelName VARCHAR(45),
    Year VARCHAR(45),
    CommunicationSpeed VARCHAR(45),
    ManufacturerIdManufacturer INT NOT NULL,
    FOREIGN KEY (ManufacturerIdManufacturer) REFERENCES Manufacturer (IdManufacturer) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS Canmessage (
    IdcanMessage INT AUTO_INCREMENT PRIMARY KEY,
    MsgId VARCHAR(45),
    BitMask VARCHAR(45),
    `Function` VARCHAR(45),
    IsWhen VARCHAR(45)
);

CREATE TABLE IF NOT EXISTS Eventmap (
    IdEventMap INT AUTO_INCREMENT PRIMARY KEY,
    ModelIdModel INT NOT NULL,
    CanmessageIdcanMessage INT NOT NULL,
    FOREIGN KEY (ModelIdModel) REFERENCES Model (IdModel) ON DELETE CASCADE,
    FOREIGN KEY (CanmessageIdcanMessage) REFERENCES Canmessage (IdcanMessage) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS User (
    UserName VARCHAR(45) PRIMARY KEY,
    Password VARCHAR(45)
);

CREATE USER IF NOT EXISTS 'can'@'localhost' IDENTIFIED BY 'can';
GRANT ALL PRIVILEGES ON can_database.* TO 'can'@'localhost';
